/*
 * Turns a System.Drawing bitmap into a WPF BitmapSource by encoding it as PNG in memory.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace BaseLib.Wpf
{
    public static class WpfUtils
    {
        /// <summary>The bitmap as a WPF image (e.g. a window's icon).</summary>
        public static BitmapSource LoadBitmap(Bitmap bitmap)
        {
            var stream = new MemoryStream();
            bitmap.Save(stream, ImageFormat.Png);
            // Rewinds the stream so the decoder starts at the beginning. OnLoad decodes the image
            // at once, so the image no longer needs the stream afterwards.
            stream.Position = 0;
            return BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
        }
    }
}
