namespace WelmeLio.Core.WPFGUI.Theming.Constant
{
    /// <summary>
    /// Defines the available color display modes for the UI theming.
    /// </summary>
    public enum ColorMode
    {
        /// <summary>
        /// Follows the system's color scheme.
        /// </summary>
        System,

        /// <summary>
        /// Uses a light theme.
        /// </summary>
        Light,

        /// <summary>
        /// Uses a dark theme.
        /// </summary>
        Dark
    }
}
