/*
 * How an open answer attaches content: none, file, camera, recorder or QR sheet.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    public enum OpenAnswerAttachmentTypeEnum
    {
        None,
        FileAttachment,
        UseCamera,
        UseRecorder,
        QRSheet
    }
}
