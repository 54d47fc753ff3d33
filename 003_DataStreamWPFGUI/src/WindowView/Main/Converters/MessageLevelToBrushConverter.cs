/*
 * Turns a bound nullable MessageLevel into a brush taken by key from the current application's
 * resources, for one-way bindings that colour messages by their level.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using DataStream.Engine.Constant;
using WelmeLio.Core.WPFGUI.Extensions;

namespace DataStream.WPFGUI.WindowView.Main.Converters;

/// <summary>
/// Converter to resolve a brush from a dynamic <see cref="MessageLevel"/> stored in an Nullable.
/// </summary>
[ValueConversion(typeof(MessageLevel?), typeof(SolidColorBrush))]
public class MessageLevelToBrushConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // A boxed MessageLevel unboxes here; null or a value of any other type leaves level
        // without a value.
        MessageLevel? level = value as MessageLevel?;
        // The key stays empty for null input, for non-level values and for any level the switch
        // below does not match.
        var strBrushRsrc = string.Empty;
        if (level.HasValue)
        {
            switch (level.Value)
            {
                case MessageLevel.Information:
                    strBrushRsrc = "DataStream.Brushes.Message.Information";
                    break;
                case MessageLevel.Ok:
                    strBrushRsrc = "DataStream.Brushes.Message.Success";
                    break;
                case MessageLevel.Warning:
                    strBrushRsrc = "DataStream.Brushes.Message.Warning";
                    break;
                case MessageLevel.Error:
                    strBrushRsrc = "DataStream.Brushes.Message.Error";
                    break;
            }
        }

        // Brushes.Transparent is passed as the fallback brush for this lookup.
        return ResourceHelper.GetTypedResource(Application.Current, strBrushRsrc, Brushes.Transparent);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // A brush cannot be turned back into a level, so only one-way bindings work.
        throw new NotSupportedException();
    }
}
