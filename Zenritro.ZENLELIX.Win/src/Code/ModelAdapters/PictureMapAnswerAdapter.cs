using Zenritro.ZENLELIX.Business.ModelAdapters.Contract;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.PictureMap.Helpers;
using Zenritro.ZENLELIX.Business.Service;
using Answer = Zenritro.ZENLELIX.Business.ModelAdapters.Contract.Answer;
using Task = Zenritro.ZENLELIX.Business.ModelCP2.Task;
using TestAnswer = Zenritro.ZENLELIX.Business.ModelCP2.TestAnswer;

namespace Zenritro.ZENLELIX.Win.Code.ModelAdapters
{
    /// <summary>
    /// Hands each answer of a picture map task to the script task with its region of the picture.
    /// </summary>
    internal class PictureMapAnswerAdapter : AnswerAdapter
    {
        protected override Answer CreateAnswer()
        {
            return new AnswerPictureMap();
        }

        protected override void AdaptInPostProcess(Task inTask, TestAnswer testAnswer, Answer outAnswer)
        {
            base.AdaptInPostProcess(inTask, testAnswer, outAnswer);

            string name = TextMarkupConvertorFactory.CreateTextMarkupConvertorForClient().RemoveBrTags(testAnswer.Answer.AnswerText);
            foreach (var region in new PictureMapConvertor().GetAnswerRegions(inTask.ResourcePost.Metadata, testAnswer.TestQuestion))
            {
                if (region.Name == name)
                {
                    (outAnswer as AnswerPictureMap).pictureMapRegion = region;
                }
            }
        }
    }
}
