using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;

namespace Zalnodor.Music.Types
{
    /// <summary>
    /// Encoded picture bytes (JPEG, PNG, ...) with their MIME type; identical bytes give the same
    /// UniqueID, so the same artwork is stored once.
    /// </summary>
    [Serializable]
    public class PictureContents : IPictureContents
    {
        /// <summary>
        /// Picture type of a front cover (ID3/FLAC/WM picture types).
        /// </summary>
        private const int FrontCover = 3;

        private byte[] _bytes = new byte[0];
        private string _contentType = "";
        private string _description = "";
        private int _pictureType = FrontCover;

        public PictureContents() { }

        /// <summary>
        /// The content type is taken from the leading bytes of the data.
        /// </summary>
        public PictureContents(byte[] bytes)
        {
            this.Bytes = bytes;
            this.ContentType = GuessContentType(bytes);
        }

        public PictureContents(string contentType, byte[] bytes, int pictureType, string description)
        {
            this.ContentType = contentType;
            this.Bytes = bytes;
            this.PictureType = pictureType;
            this.Description = description;
        }

        public static PictureContents FromImage(Image image)
        {
            ImageFormat format = image.RawFormat;
            if (!format.Equals(ImageFormat.Jpeg) && !format.Equals(ImageFormat.Png) && !format.Equals(ImageFormat.Gif) && !format.Equals(ImageFormat.Bmp))
                format = ImageFormat.Png;
            return FromImage(image, format);
        }

        public static PictureContents FromImage(Image image, ImageFormat format)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, format);
                byte[] bytes = ms.ToArray();
                return new PictureContents(GuessContentType(bytes), bytes, FrontCover, "");
            }
        }

        public static PictureContents FromFile(string path)
        {
            return new PictureContents(System.IO.File.ReadAllBytes(path));
        }

        private static string GuessContentType(byte[] b)
        {
            if (b == null || b.Length < 4) return "";
            if (b[0] == 0xFF && b[1] == 0xD8) return "image/jpeg";
            if (b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G') return "image/png";
            if (b[0] == 'G' && b[1] == 'I' && b[2] == 'F') return "image/gif";
            if (b[0] == 'B' && b[1] == 'M') return "image/bmp";
            return "";
        }

        public string UniqueID
        {
            get
            {
                using (MD5 md5 = MD5.Create())
                {
                    return BitConverter.ToString(md5.ComputeHash(_bytes)).Replace("-", "").ToLowerInvariant();
                }
            }
        }

        public string ContentType
        {
            get { return _contentType; }
            set { _contentType = value ?? ""; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value ?? ""; }
        }

        public int PictureType
        {
            get { return _pictureType; }
            set { _pictureType = value; }
        }

        public byte[] Bytes
        {
            get { return _bytes; }
            set { _bytes = value ?? new byte[0]; }
        }

        /// <summary>
        /// Decodes the bytes; throws ArgumentException when they are no image.
        /// </summary>
        public Bitmap CreateBitmap()
        {
            using (MemoryStream ms = new MemoryStream(_bytes))
            using (Image img = Image.FromStream(ms))
            {
                return new Bitmap(img);
            }
        }

        /// <summary>
        /// Decodes and shrinks the image to fit bounds, keeping its aspect ratio; smaller images
        /// keep their size. Example: 512x256 into 256x256 gives 256x128.
        /// </summary>
        public Bitmap CreateBitmap(Size bounds)
        {
            using (MemoryStream ms = new MemoryStream(_bytes))
            using (Image img = Image.FromStream(ms))
            {
                double ratio = Math.Min(1.0, Math.Min((double)bounds.Width / img.Width, (double)bounds.Height / img.Height));
                int w = Math.Max(1, (int)Math.Round(img.Width * ratio));
                int h = Math.Max(1, (int)Math.Round(img.Height * ratio));
                return new Bitmap(img, w, h);
            }
        }
    }
}
