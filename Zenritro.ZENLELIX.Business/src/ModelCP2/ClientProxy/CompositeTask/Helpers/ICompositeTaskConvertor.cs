/*
 * Converts a list of test questions into one composite task. There is one method for each
 * composite kind: link term, link text, complete text and complete sentences.
 */
using System.Collections.Generic;

namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask.Helpers
{
    public interface ICompositeTaskConvertor
    {
        ICompositeTask ConvertToLinkTermCompositeTask(List<TestQuestion> testQuestions);
        ICompositeTask ConvertToLinkTextCompositeTask(List<TestQuestion> testQuestions);
        ICompositeTask ConvertToCompleteTextCompositeTask(List<TestQuestion> testQuestions);
        ICompositeTask ConvertToCompleteSentencesCompositeTask(List<TestQuestion> testQuestions);
    }
}
