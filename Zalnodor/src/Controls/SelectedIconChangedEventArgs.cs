using System;
using System.Drawing;


namespace Zalnodor.Controls
{
    /// <summary>
    /// Selected icon change event arguments.
    /// </summary>
    public class SelectedIconChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The target selected image.
        /// </summary>
        public readonly Image SelectedImage;

         /// <summary>
        /// Creates an instance of SelectedIconChangedEventArgs.
        /// </summary>
        /// <param name="image">The selected image.</param>
        public SelectedIconChangedEventArgs(Image image)
        {
            // The image may be null, because nothing here checks it.
            this.SelectedImage = image;
        }
    }
}
