/*
 * Templated tooltip that shows a routed command's icon, name, first shortcut and help text in four
 * named template parts, filled through CommandHelper. Both the CLR Command setter and
 * OnApplyTemplate call UpdateControls, which does nothing until all four parts have been found.
 * This covers a Command assigned before the template exists, as the tooltip converter does.
 */
using WelmeLio.Core.WPFGUI.Command.Helper;
using System;
using System.Windows;
using System.Windows.Controls;

namespace WelmeLio.Core.WPFGUI.Command.Control
{
    [TemplatePart(Type = typeof(Image), Name = PART_TooltipIcon)]
    [TemplatePart(Type = typeof(TextBlock), Name = PART_TooltipHeader)]
    [TemplatePart(Type = typeof(TextBlock), Name = PART_TooltipShortCut)]
    [TemplatePart(Type = typeof(TextBlock), Name = PART_TooltipContents)]
    public class CommandToolTip : ToolTip
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(System.Windows.Input.RoutedCommand), typeof(CommandToolTip), new UIPropertyMetadata(null));

        private const string PART_TooltipIcon = "PART_TooltipIcon";
        private const string PART_TooltipHeader = "PART_TooltipHeader";
        private const string PART_TooltipShortCut = "PART_TooltipShortCut";
        private const string PART_TooltipContents = "PART_TooltipContents";

        private Image _iconControl;
        private TextBlock _headerBlock;
        private TextBlock _shortCutBlock;
        private TextBlock _contentsBlock;

        static CommandToolTip()
        {
            // Makes WPF look up the default style keyed by this type, and that style's template
            // must supply the four PART_ elements.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CommandToolTip), new FrameworkPropertyMetadata(typeof(CommandToolTip)));
        }

        /// <summary>
        /// Routed Command data
        /// </summary>
        public System.Windows.Input.RoutedCommand Command
        {
            get { return (System.Windows.Input.RoutedCommand)GetValue(CommandProperty); }
            set
            {
                SetValue(CommandProperty, value);
                // Only this setter refreshes the parts, because the dependency property's metadata
                // registers no change callback.
                UpdateControls();
            }
        }

        private void OnToolTipOpened(object sender, RoutedEventArgs e)
        {
        }

        private void OnToolTipClosed(object sender, RoutedEventArgs e)
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A missing part, or one of the wrong type, becomes null through these as-casts.
            _iconControl = GetTemplateChild(PART_TooltipIcon) as Image;
            _headerBlock = GetTemplateChild(PART_TooltipHeader) as TextBlock;
            _shortCutBlock = GetTemplateChild(PART_TooltipShortCut) as TextBlock;
            _contentsBlock = GetTemplateChild(PART_TooltipContents) as TextBlock;

            UpdateControls();
        }

        private void UpdateControls()
        {
            // If any part is null the tooltip stays blank, for example when a custom template
            // leaves out the shortcut block.
            if (_iconControl == null || _headerBlock == null || _shortCutBlock == null || _contentsBlock == null)
                return;

            if (Command == null)
            {
                _iconControl.Source = null;
                _headerBlock.Text = string.Empty;
                _shortCutBlock.Text = string.Empty;
                _contentsBlock.Text = string.Empty;
            }
            else
            {
                _iconControl.Source = CommandHelper.GetImage(Command, true);
                _headerBlock.Text = Command.Name;
                _shortCutBlock.Text = CommandHelper.FirstShortCut(Command);
                _contentsBlock.Text = CommandHelper.GetHelpText(Command);
            }

            // The icon and contents collapse when empty so no blank space is kept, while the
            // header and shortcut blocks stay visible.
            _iconControl.Visibility = _iconControl.Source == null ? Visibility.Collapsed : Visibility.Visible;
            _contentsBlock.Visibility = string.IsNullOrEmpty(_contentsBlock.Text) ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
