/*
 * An ItemsControl whose default style key is overridden so WPF looks up a theme style keyed on
 * WindowCommands instead of ItemsControl.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelmeLio.Core.WPFGUI.Theme.WindowStyle.Controls
{
    public class WindowCommands : ItemsControl
    {
        static WindowCommands()
        {
            DefaultStyleKeyProperty.OverrideMetadata( typeof( WindowCommands ), new FrameworkPropertyMetadata( typeof( WindowCommands ) ) );
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }
}
