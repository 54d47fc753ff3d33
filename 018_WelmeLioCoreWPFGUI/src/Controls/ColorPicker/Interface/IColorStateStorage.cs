using WelmeLio.Core.WPFGUI.Controls.ColorPicker.Models;

namespace WelmeLio.Core.WPFGUI.Controls.ColorPicker.Interface
{
    /// <summary>
    /// Implemented by a holder of the picker's main colour state, such as the colour dialog model.
    /// </summary>
    public interface IColorStateStorage
    {
        /// <summary>
        /// Gets or sets the color state.
        /// </summary>
        ColorState ColorState { get; set; }
    }

    /// <summary>
    /// Holds the colour state used as a hint, kept apart from the main state.
    /// </summary>
    public interface IHintColorStateStorage
    {
        /// <summary>
        /// Gets or sets the hint color state.
        /// </summary>
        ColorState HintColorState { get; set; }
    }

    /// <summary>
    /// Internal storage for the second colour state, not visible outside this assembly.
    /// </summary>
    internal interface ISecondColorStorage
    {
        /// <summary>
        /// Gets or sets the second color state.
        /// </summary>
        ColorState SecondColorState { get; set; }
    }
}
