/*
 * Attached URL property that points a WebBrowser's Source at the given address whenever the value
 * changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WelmeLio.Core.WPFGUI.Enhancements.AttachedProperties.WebBrower
{
    public static class WebBrowserURL
    {
        #region URLProperty
        public static readonly DependencyProperty URLProperty =
            DependencyProperty.RegisterAttached("URL", typeof(string), typeof(WebBrowserURL), new UIPropertyMetadata(null, URLPropertyChanged));

        public static string GetURL(DependencyObject dependencyObject)
        {
            return (string)dependencyObject.GetValue(URLProperty);
        }

        public static void SetURL(DependencyObject dependencyObject, string value)
        {
            dependencyObject.SetValue(URLProperty, value);
        }

        public static void URLPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is WebBrowser webBrowser)
            {
                var newValue = e.NewValue as string;
                try
                {
                    // Null or empty sets Source to null. A string that Uri cannot parse as an
                    // absolute address throws UriFormatException, which the empty catch drops, so
                    // the previous Source stays.
                    webBrowser.Source = !string.IsNullOrEmpty(newValue) ? new Uri(newValue) : null;
                }
                catch
                {
                }
            }
        }
        #endregion
    }
}
