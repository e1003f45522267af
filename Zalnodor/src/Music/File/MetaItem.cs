using System.IO;
using System.Text;

namespace Zalnodor.Music.File
{
	/// <summary>
	/// ilst の項目とその data ボックス
	/// </summary>
	public class MetaItem : IMetaItem
	{
		/// <summary>Four-character item type, e.g. "©nam" or "trkn".</summary>
		public readonly string Name;
		/// <summary>Version and flags of the data box; 1 is UTF-8 text, 0 binary.</summary>
		public uint data_type;
		public uint data_locale;
		public byte[] data = new byte[0];

		public MetaItem(string name)
		{
			this.Name = name;
		}

		public string GetString()
		{
			return Encoding.UTF8.GetString(this.data);
		}

		public void SetString(string value)
		{
			this.data_type = 1;
			this.data = Encoding.UTF8.GetBytes(value);
		}

		/// <summary>Big-endian value of the first two data bytes.</summary>
		public short GetInt16()
		{
			return (short)((this.data[0] << 8) | this.data[1]);
		}

		public byte[] GetILstItem()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				StreamAccessor.writeInt(stream, (uint)(8 + 16 + this.data.Length));
				StreamAccessor.writeString(stream, this.Name, StreamAccessor.EncLatin1);
				StreamAccessor.writeInt(stream, (uint)(16 + this.data.Length));
				StreamAccessor.writeString(stream, "data", StreamAccessor.EncLatin1);
				StreamAccessor.writeInt(stream, this.data_type);
				StreamAccessor.writeInt(stream, this.data_locale);
				StreamAccessor.writeBytes(stream, this.data);
				return stream.ToArray();
			}
		}
	}
}
