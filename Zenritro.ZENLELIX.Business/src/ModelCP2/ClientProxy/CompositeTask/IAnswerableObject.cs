/*
 * An object with an untyped, settable Answer, plus an UpdateTestAnswer step.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask
{
    public interface IAnswerableObject
    {
        object Answer { get; set; }

        void UpdateTestAnswer();
    }
}
