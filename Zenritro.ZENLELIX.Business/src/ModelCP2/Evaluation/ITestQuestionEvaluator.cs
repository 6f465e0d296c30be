/*
 * Scores one test question as a decimal, so points can be fractional.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP2.Evaluation
{
    public interface ITestQuestionEvaluator
    {
        decimal Evaluate(TestQuestion tq);
    }
}
