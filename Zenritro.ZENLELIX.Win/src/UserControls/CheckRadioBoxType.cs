/*
 * Lists selection control kinds; Unknown comes first, so it is the default value.
 */
namespace Zenritro.ZENLELIX.Win.UserControls
{
    public enum CheckRadioBoxType
    {
        Unknown,
        RadioButton,
        CheckBox
    }
}
