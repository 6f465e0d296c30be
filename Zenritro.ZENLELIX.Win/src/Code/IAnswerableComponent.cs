using System;

namespace Zenritro.ZENLELIX.Win.Code
{
    /// <summary>
    /// A control that takes the pupil's answer and writes it back into the task.
    /// </summary>
    public interface IAnswerableComponent
    {
        event EventHandler Answered;

        bool UpdateAnswers();
    }
}
