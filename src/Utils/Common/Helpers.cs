/*
 * Converts System.Drawing bitmaps into WPF BitmapImage objects through an encoded in-memory copy.
 * ConvertBitmap goes through BMP and leaves its stream open for the image. GetBitmapImage goes
 * through PNG, loads the pixels eagerly, disposes the stream and freezes the result.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Pelvodor.Utils.Common
{
    public class Helpers
    {
        public static BitmapImage ConvertBitmap(Bitmap src)
        {
            // Never disposed, because the image keeps this stream as its source.
            MemoryStream ms = new MemoryStream();
            src.Save(ms, ImageFormat.Bmp);
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            // Save leaves the position at the end, so the stream is rewound before the image reads
            // it.
            ms.Seek(0, SeekOrigin.Begin);
            image.StreamSource = ms;
            image.EndInit();
            return image;
        }
        public static BitmapImage GetBitmapImage(Bitmap bitmap)
        {
            using (var ms = new MemoryStream())
            {
                bitmap.Save(ms, ImageFormat.Png);
                ms.Position = 0;

                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = ms;
                // OnLoad makes EndInit read all the data at once, so the using block can dispose
                // the stream before the image is used.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                bitmapImage.Freeze(); // Important if used in a different thread

                return bitmapImage;
            }
        }
    }
}
