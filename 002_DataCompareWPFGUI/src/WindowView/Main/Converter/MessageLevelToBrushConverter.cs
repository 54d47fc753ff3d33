/*
 * Maps a message level to a background brush, looked up by name in the application resources with
 * Transparent passed as the lookup's default. Each of the four known levels has its own resource
 * key.
 */
using System;
using System.Globalization;
using DataCompare.Engine.Actions.Shared.Constant;
using WelmeLio.Core.WPFGUI.Extensions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace DataCompare.WPFGUI.WindowView.Main.Converter
{
    /// <summary>
    /// Converts a message level to a background brush
    /// </summary>
    [ValueConversion(typeof(MessageLevel?), typeof(SolidColorBrush))]
    public class MessageLevelToBrushConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as-cast gives null for anything that is not a MessageLevel, including null
            // itself. The switch is then skipped and the name stays empty.
            var level = value as MessageLevel?;

            var resourceName = string.Empty;
            if (level.HasValue)
            {
                switch (level.Value)
                {
                    case MessageLevel.Information:
                        resourceName = "DataCompare.Brushes.Message.Information";
                        break;
                    case MessageLevel.Success:
                        resourceName = "DataCompare.Brushes.Message.Success";
                        break;
                    case MessageLevel.Warning:
                        resourceName = "DataCompare.Brushes.Message.Warning";
                        break;
                    case MessageLevel.Error:
                        resourceName = "DataCompare.Brushes.Message.Error";
                        break;
                }
            }

            // An empty name still goes through the lookup with Transparent as its default. The
            // name is empty for a null input or a level outside the four cases.
            return Application.Current.GetTypedResource(resourceName, Brushes.Transparent);
        }

        /// <inheritdoc/>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
