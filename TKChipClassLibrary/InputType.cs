/*
 * Lists the three input control kinds a setting item can ask for.
 */
namespace TKChipClassLibrary
{
    public enum InputType
    {
        ComboBox,
        NumericUpDown,
        TextBox
    }
}
