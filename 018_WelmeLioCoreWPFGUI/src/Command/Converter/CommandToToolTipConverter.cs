/*
 * Binding converter that wraps a RoutedCommand in a new CommandToolTip on each conversion. Any
 * other value, including null, yields null and so no tooltip.
 */
using WelmeLio.Core.WPFGUI.Command.Control;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Input;

namespace WelmeLio.Core.WPFGUI.Command.Converter
{
    /// <summary>
    /// Converter that converts a command to a tooltip.
    /// </summary>
    [ValueConversion(typeof(CommandToolTip), typeof(System.Windows.Media.ImageSource))]
    public class CommandToToolTipConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            RoutedCommand cmd = value as RoutedCommand;

            return (cmd == null) ? null : new CommandToolTip() { Command = cmd };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: converting back throws.
            throw new NotSupportedException();
        }
    }
}
