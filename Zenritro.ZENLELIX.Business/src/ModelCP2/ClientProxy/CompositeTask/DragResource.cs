/*
 * Wraps a TestAnswer as a draggable item, showing either its attached resource or, without one,
 * the answer's own text. Text passes through a client markup converter obtained from the factory,
 * and the drop zone index is read from and written to the TestAnswer. Picture resources get a
 * display image fitted into MaxImageSize once, in the constructor.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.Service;


namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask
{
    public class DragResource : IDragObject
    {
        /// <summary>
        /// Default display limit of 100 by 100 pixels; changing MaxImageSize later does not
        /// recompute DisplayImage.
        /// </summary>
        private Size m_MaxImageSize = new Size(100, 100);
        private readonly ITextMarkupConvertorForClient m_textMarkupConvertorForClient;

        public TestAnswer TestAnswer { get; private set; }
        /// <summary>
        /// Read afresh from TestAnswer.Answer on each access; null means the answer has no resource
        /// and is treated as text.
        /// </summary>
        private Resource Resource { get { return TestAnswer.Answer.Resource; } }
        public string Text
        {
            get
            {
                if (Resource != null)
                {
                    return m_textMarkupConvertorForClient.ConvertTextForCombo(Resource.Text);
                }
                return m_textMarkupConvertorForClient.ConvertTextForCombo(TestAnswer.Answer.AnswerText);
            }
        }
        public ResourceType Type
        {
            get
            {
                if (Resource == null)
                {
                    return ResourceType.Text;
                }
                return Resource.Type;
            }
        }
        public Image OriginalImage
        {
            get
            {
                if (Resource != null && Resource.Type == ResourceType.Picture)
                {
                    return Resource.Image;
                }
                return null;
            }
        }
        /// <summary>
        /// Writes go straight into the wrapped TestAnswer.
        /// </summary>
        public int DropZoneIndex { get { return TestAnswer.DropZoneIndex; } set { TestAnswer.DropZoneIndex = value; } }
        /// <summary>
        /// Stays null unless the resource is a picture.
        /// </summary>
        public Image DisplayImage { get; private set; }
        /// <summary>
        /// Same converted string as Text.
        /// </summary>
        public string HtmlRenderedText { get { return Text; } }
        public bool IsCorrect { get { return TestAnswer.Answer.IsCorrect; } }
        public Size MaxImageSize { get { return this.m_MaxImageSize; } set { this.m_MaxImageSize = value; } }

        public DragResource(TestAnswer testAnswer)
        {
            TestAnswer = testAnswer;
            this.m_textMarkupConvertorForClient = TextMarkupConvertorFactory.CreateTextMarkupConvertorForClient();

            // Type is read after the converter is set; only pictures produce a DisplayImage.
            if (Type == ResourceType.Picture)
            {
                // Resized if either side exceeds the limit, e.g. 300 by 50 against 100 by 100;
                // otherwise the original image is used as is.
                if (OriginalImage.Width > MaxImageSize.Width || OriginalImage.Height > MaxImageSize.Height)
                {
                    DisplayImage = ResizeImage(OriginalImage, MaxImageSize);
                }
                else
                {
                    DisplayImage = OriginalImage;
                }
            }
        }

        public static Image ResizeImage(Image image, Size size, bool preserveAspectRatio = true)
        {
            // Delegates to Resource.ResizeImage with bilinear interpolation, keeping the aspect
            // ratio unless told otherwise.
            return Resource.ResizeImage(image, size, preserveAspectRatio, InterpolationMode.Bilinear);
        }
    }
}
