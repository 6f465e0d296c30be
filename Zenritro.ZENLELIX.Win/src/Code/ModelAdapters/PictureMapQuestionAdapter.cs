/*
 * Adapts picture-map questions from the task model to the contract. After the base mapping, the
 * task's ResourcePost is converted by ResourceAdapter and stored as the question's resource.
 */
using Zenritro.ZENLELIX.Business.ModelAdapters.Contract;
using Task = Zenritro.ZENLELIX.Business.ModelCP2.Task;
using TestQuestion = Zenritro.ZENLELIX.Business.ModelCP2.TestQuestion;

namespace Zenritro.ZENLELIX.Win.Code.ModelAdapters
{
    /// <summary>
    /// Class PictureMapQuestionAdapter.
    /// </summary>
    /// <seealso cref="Zenritro.ZENLELIX.Win.Code.ModelAdapters.QuestionAdapter" />
    internal class PictureMapQuestionAdapter : QuestionAdapter
    {

        /// <inheritdoc />
        protected override void AdaptInPostProcess(Task inTask, TestQuestion testQuestion, Question outQuestion)
        {
            // The cast relies on CreateQuestion below returning a QuestionPictureMap.
            base.AdaptInPostProcess(inTask, testQuestion, outQuestion);


            (outQuestion as QuestionPictureMap).resource = ResourceAdapter.ConvertToJsResource(inTask.ResourcePost);



        }

        /// <inheritdoc />
        protected override Question CreateQuestion()
        {
            // Makes the base class build a picture-map question in place of the default one.
            return new QuestionPictureMap();
        }
    }
}
