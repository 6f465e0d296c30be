using System;
using System.Drawing;

namespace Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls
{
    /// <summary>
    /// Ids, fonts and sizes shared by the items of a composite task.
    /// </summary>
    internal static class Common
    {
        public const string TextFontFamily = "Tahoma";
        public const int TextFontSize = 14;

        public const int DropdownWidth = 150;
        public const int DropdownHeight = 24;

        public const string POSITION_ABSOLUTE = "absolute";
        public const int DEFAULT_OFFSET = 0;

        /// <summary>
        /// A new id, unique within the document.
        /// </summary>
        public static string GenerateId
        {
            get { return Guid.NewGuid().ToString(); }
        }

        /// <summary>
        /// The size an image of the given size is shown in: scaled down, with its proportions, to fit the answer image size.
        /// </summary>
        public static Size GetImageSize(Size imageSize)
        {
            Size maxSize = CompositeTask.ResourceImageSize;
            if (imageSize.Width <= maxSize.Width && imageSize.Height <= maxSize.Height)
            {
                return imageSize;
            }
            double scale = Math.Min((double)maxSize.Width / imageSize.Width, (double)maxSize.Height / imageSize.Height);
            return new Size((int)(imageSize.Width * scale), (int)(imageSize.Height * scale));
        }
    }
}
