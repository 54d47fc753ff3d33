namespace WelmeLio.Core.WPFGUI.Controls.ColorPicker.Models
{
    /// <summary>
    /// Picker types
    /// </summary>
    public enum PickerType
    {
        /// <summary>
        /// HSV and HSL are the two colour models a picker can be set to work in.
        /// </summary>
        HSV,
        HSL
    }
}
