using System.Globalization;

namespace WelmeLio.Core.WPFGUI.Areas.ChooseFont.Helper
{
    /// <summary>
    /// Language tags used to pick the localized name of a font family.
    /// </summary>
    public static class LanguageHelper
    {
        /// <summary>
        /// The language chosen for font names; blank means the UI culture's language.
        /// </summary>
        public static string CurrentLanguage { get; set; }

        /// <summary>
        /// The IETF tag of the current UI culture.
        /// </summary>
        public static string GetCurrentLanguage()
        {
            return CultureInfo.CurrentUICulture.IetfLanguageTag;
        }

        /// <summary>
        /// The fallback language, under which every font family carries its name.
        /// </summary>
        public static string GetLanguage()
        {
            return "en-us";
        }
    }
}
