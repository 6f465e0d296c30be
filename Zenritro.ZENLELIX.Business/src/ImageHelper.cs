using System;
using System.IO;
using System.Linq;
using System.Drawing;

namespace Zenritro.ZENLELIX.Business
{
    public static class ImageHelper
    {
        /// <summary>
        /// converts the specified image into base 64 encoded string with the specified format.
        /// </summary>
        /// <param name="image">image that should be converted</param>
        /// <param name="format">Format of image which string to be formatted in.</param>
        public static string ImageToBase64(Image image, System.Drawing.Imaging.ImageFormat format)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Convert Image to byte[]
                image.Save(ms, format);
                byte[] imageBytes = ms.ToArray();

                // Convert byte[] to Base64 String
                string base64String = Convert.ToBase64String(imageBytes);
                return base64String;
            }

        }
    }
}
