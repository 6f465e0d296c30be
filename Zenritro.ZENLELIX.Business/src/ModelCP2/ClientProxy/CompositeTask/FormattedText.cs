/*
 * Holds one piece of composite-task text, which the constructor runs once through the client
 * markup convertor's ConvertTextForView; the stored Text is that converted result and cannot be
 * set from outside.
 */
using Zenritro.ZENLELIX.Business.Service;

namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask {
    public class FormattedText : ICompositeTaskObject {
        private string text;
        public string Text {
            get {
                return text;
            }
            private set {
                text = value;
            }
        }

        public FormattedText(string text) {
            ITextMarkupConvertorForClient convertor = TextMarkupConvertorFactory.CreateTextMarkupConvertorForClient();
            Text = convertor.ConvertTextForView(text, "");
        }
    }
}
