using System.Drawing;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls.Interface;

namespace Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls
{
    /// <summary>
    /// Represents answer space on a 
    /// <see cref="ImageForQuestionControl"/> or <see cref="PassageForQuestionControl"/>.
    /// </summary>
    internal interface IPlaceholder : IIdElement
    {
        #region Properties

        /// <summary>
        /// <see cref="Size"/> of the placeholder (in pixels of the image or passage).
        /// </summary>
        Size Size { get; set; }

        #endregion

        /// <summary>
        /// Returns <see cref="Rectangle"/> of the placeholder with offset from body.
        /// </summary>
        /// <param name="htmlDocument"><see cref="HtmlDocument"/>.</param>
        /// <returns></returns>
        Rectangle GetOffsetRectangle(HtmlDocument htmlDocument);

        /// <summary>
        /// The margin is nullable, so a placeholder can have no margin at all, which differs from a
        /// zero margin.
        /// </summary>
        Padding? Margin { get; set; }
    }
}
