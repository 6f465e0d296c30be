using System.Collections.Generic;

namespace Zenritro.ZENLELIX.Win.Code
{
    /// <summary>
    /// An answer control that checks all its fields and collects their warnings.
    /// </summary>
    public interface IValidatedComponents
    {
        bool ValidateAnswers();

        List<string> WarningMessages { get; }
    }
}
