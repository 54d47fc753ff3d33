using WelmeLio.Core.WPFGUI.Areas.ChooseFont.Helper;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.Areas.ChooseFont.Converter
{
    /// <summary>
    /// Convert a FontFamily to string
    /// </summary>
    public class FontValueConverter : IValueConverter
    {
        /// <summary>
        /// Convert to string.
        /// </summary>
        /// <param name="value">The FontFamily instance to convert.</param>
        /// <param name="targetType">Must be String type.</param>
        /// <param name="parameter">no used.</param>
        /// <param name="culture">Indicate i18n, used to get FontFamily name.</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // Only FontFamily values are accepted; any other value, including null, throws.
            if (value is FontFamily f)
            {
                // A blank current language is filled from the helper so the name lookup always has
                // a language tag to try.
                var currentLng = LanguageHelper.CurrentLanguage;
                if (string.IsNullOrWhiteSpace(currentLng))
                {
                    currentLng = LanguageHelper.GetCurrentLanguage();
                }

                // Tries the current language first, then the fallback language, so a localized
                // family name wins when one exists.
                foreach (string lng in new string[] { currentLng, LanguageHelper.GetLanguage() })
                {
                    var hasName = f.FamilyNames.TryGetValue(XmlLanguage.GetLanguage(lng), out var name);
                    if (hasName && !string.IsNullOrEmpty(name))
                    {
                        return name;
                    }
                }

                // With no usable localized name, the raw source name is shown.
                return f.Source;
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Not available.
        /// </summary>
        /// <param name="value">N/A</param>
        /// <param name="targetType">N/A</param>
        /// <param name="parameter">N/A</param>
        /// <param name="culture">N/A</param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture) => throw new NotSupportedException("ConvertBack not supported");
    }
}
