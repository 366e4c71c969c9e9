/*
 * Saves a bitmap as a JPEG file at a chosen quality by finding the system's JPEG codec and passing
 * it a single Quality encoder parameter.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Jalnerel.General.Graphics
{
    public static class BitmapExtensions
    {
        public static void SaveAsJpgWithQuality(this Bitmap bitmap, string filename, long quality)
        {
            ImageCodecInfo myImageCodecInfo = GetEncoder(ImageFormat.Jpeg);
            System.Drawing.Imaging.Encoder myEncoder = System.Drawing.Imaging.Encoder.Quality;
            // Disposing the parameters frees the native memory of each parameter they hold.
            using (var myEncoderParameters = new EncoderParameters(1))
            {
                // Quality is usually 0 to 100, with lower values giving smaller files and more
                // compression loss.
                var myEncoderParameter = new EncoderParameter(myEncoder, quality);
                myEncoderParameters.Param[0] = myEncoderParameter;
                bitmap.Save(filename, myImageCodecInfo, myEncoderParameters);
            }
        }

        private static ImageCodecInfo GetEncoder(ImageFormat format)
        {
            // Searches the decoder list by FormatID and returns null when none matches the format.
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();

            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }
    }
}
