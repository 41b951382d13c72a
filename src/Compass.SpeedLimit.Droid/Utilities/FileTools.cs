using System.IO;
using Android.Graphics;
using Compass.SpeedLimit.Core.Interfaces;

namespace Compass.SpeedLimit.Droid.Utilities
{
    public class FileTools : IFileTools
    {
        /// <summary>
        /// Decodes an image file sampled down by powers of two while both sides stay at least requiredSize
        /// </summary>
        public static Bitmap DecodeFile(string path, int requiredSize)
        {
            var bounds = new BitmapFactory.Options { InJustDecodeBounds = true };
            // This reads only the image size and gives no bitmap.
            BitmapFactory.DecodeFile(path, bounds);

            int scale = 1;
            // For a 4000x3000 image with requiredSize 500, the scale goes 1, 2, 4 and stops at 4,
            // because 3000/4/2 = 375 < 500. The result is 1000x750.
            while (bounds.OutWidth / scale / 2 >= requiredSize && bounds.OutHeight / scale / 2 >= requiredSize)
            {
                scale *= 2;
            }

            return BitmapFactory.DecodeFile(path, new BitmapFactory.Options { InSampleSize = scale });
        }

        public byte[] GetImageBytes(string path)
        {
            return File.ReadAllBytes(path);
        }
    }
}
