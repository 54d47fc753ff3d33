using System.Windows;
using WelmeLio.Core.WPFGUI.Controls.ControlBar.Constant;

namespace WelmeLio.Core.WPFGUI.Controls.ControlBar.Shared
{
    /// <summary>
    /// Properties shared by a menu bar and its buttons.
    /// </summary>
    public static class BarProperties
    {
        /// <summary>
        /// The interface size, inherited from the bar down to its buttons.
        /// </summary>
        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.RegisterAttached("Size", typeof(ButtonSize), typeof(BarProperties),
                new FrameworkPropertyMetadata(ButtonSize.Large,
                    FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.AffectsMeasure));
    }
}
