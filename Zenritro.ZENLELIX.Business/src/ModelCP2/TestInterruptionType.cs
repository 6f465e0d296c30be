/*
 * Reasons a running test was interrupted or returned to, with Unknown as the default.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    public enum TestInterruptionType
    {
        Unknown,
        ClientLeft,
        ReturnedToClient,
        GadgetStarted,
        ClientLeftFromPause,
        OpenAnswerAttachmentPreview
    }
}
