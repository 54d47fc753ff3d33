/*
 * Turns a bound nullable MessageLevel into a DrawingImage icon looked up by resource key in the
 * current application, and returns null when no icon applies.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using DataStream.Engine.Constant;

namespace DataStream.WPFGUI.WindowView.Main.Converters;

/// <summary>
/// Converter to resolve an image from a dynamic <see cref="MessageLevel"/> stored in an Nullable.
/// </summary>
[ValueConversion(typeof(MessageLevel?), typeof(ImageSource))]
public class MessageLevelToImageConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        DrawingImage? image = null;

        // Null or a value of another type gives no level, so no key is chosen.
        var level = value as MessageLevel?;
        var strResourceName = string.Empty;
        if (level.HasValue)
        {
            switch (level.Value)
            {
                case MessageLevel.Information:
                    strResourceName = "button-info-small";
                    break;
                case MessageLevel.Ok:
                    strResourceName = "button-ok-small";
                    break;
                case MessageLevel.Warning:
                    strResourceName = "warning-sign-small";
                    break;
                case MessageLevel.Error:
                    strResourceName = "button-error-small";
                    break;
            }
        }

        // FindResource throws when a key is not found, so an empty key skips the lookup.
        if (!string.IsNullOrEmpty(strResourceName))
        {
            // A resource that is not a DrawingImage gives null here, not an exception.
            image = Application.Current.FindResource(strResourceName) as DrawingImage;
        }
        return image;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Only one-way conversion is supported.
        throw new NotSupportedException();
    }
}
