/*
 * Three ways an open task can be answered: text, attachment or QR sheet.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Open
{
    public enum OpenTaskVariant
    {
        MultilineText,
        Attachment,
        QRSheet,      
    }
}
