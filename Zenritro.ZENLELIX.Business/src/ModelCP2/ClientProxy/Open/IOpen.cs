/*
 * Adds open-task data to text box data: the variant, question text, answer code and attachment
 * name, and calls that record an attached file or a QR sheet being answered.
 */
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask;

namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Open
{
    public interface IOpen : ITextBoxData
    {
        OpenTaskVariant Variant { get; }

        string QuestionText { get; }

        string OpenAnswerCode { get; }

        void SetAttachment(string filename, byte[] data);

        void SetQrSheetAnswered();
        
        string AttachmentName { get; }

       
    }

}
