namespace Zenritro.ZENLELIX.Win.Code
{
    /// <summary>
    /// One answer field that checks its answer against its mask.
    /// </summary>
    public interface IValidatedComponent
    {
        bool ValidateAnswer();

        string WarningMessage { get; }

        int WarningNumber { get; set; }
    }
}
