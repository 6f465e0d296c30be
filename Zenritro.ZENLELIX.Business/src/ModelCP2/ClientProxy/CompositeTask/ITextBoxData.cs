/*
 * Text box answer data: a list of all answers, a string setter and an object getter for the
 * answer, and an optional input mask with its warning message.
 */
using System.Collections.Generic;

namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask
{
    public interface ITextBoxData
    {
        List<string> AllAnswers { get; }

        void SetAnswer(string answer);

        object GetAnswer();

        bool HasMask { get; }

        string MaskString { get; }

        string MaskWarningMessage { get; }

        TextBoxMask TextBoxMask { get; }
    }
}
