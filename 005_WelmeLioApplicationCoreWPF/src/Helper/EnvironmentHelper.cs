using System.Windows;
using System.Windows.Markup;

namespace WelmeLio.ApplicationCore.WPF.Helper
{
    public static class EnvironmentHelper
    {
        public static void InitialiseWPFEnvironment()
        {
            // Overriding the Language metadata once per process makes bindings format numbers and
            // dates in the user's culture instead of en-US; it must run before any element is
            // created.
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));
        }

        public static bool InDesignMode()
        {
            // Any host other than WelmeLioApp, such as a designer, counts as design mode.
            return !(Application.Current is WelmeLioApp);
        }
    }
}
