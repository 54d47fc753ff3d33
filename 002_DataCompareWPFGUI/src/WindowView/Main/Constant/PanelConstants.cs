namespace DataCompare.WPFGUI.WindowView.Main.Constant
{
    /// <summary>
    /// Constant values for panel sizes
    /// </summary>
    public class PanelConstants
    {
        /// <summary>
        /// Minimum width of the side panel.
        /// </summary>
        public const int MIN_SIDEPANEL_WIDTH = 220;

        /// <summary>
        /// Maximum width of the side panel.
        /// </summary>
        public const int MAX_SIDEPANEL_WIDTH = 850;

        /// <summary>
        /// Maximum scale of the super panel
        /// </summary>
        public const double MAX_SUPERPANEL_WIDTH_PER = 0.25;

        /// <summary>
        /// Maximum scale of the sub panel
        /// </summary>
        public const double MAX_SUBPANEL_WIDTH_PER = 0.65;

        /// <summary>
        /// Minimum height of the segment panel.
        /// </summary>
        public const int MIN_PANEL_HEIGHT = 75;

        /// <summary>
        /// Maximum height of the segment panel.
        /// </summary>
        public const int MAX_PANEL_HEIGHT = 550;
    }
}
