/*
 * Serializable kinds of answer control, from radio boxes and check boxes to regions and
 * attachments, with Unknown as the zero default.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    [System.Serializable]
    public enum TestAnswerType
    {
        Unknown,
        RadioBox,
        CheckBox,
        TextBox,
        ComboBox,
        Item,
        Field,
        Region,
        MultilineTextBox,
        Attachment
    }
}
