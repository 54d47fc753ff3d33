/*
 * Attached HTML property that shows a markup string in a WebBrowser through NavigateToString. A
 * change on a loaded browser is shown at once. On an unloaded browser, Loaded is hooked once, and
 * the property's value at that moment is shown, deferred to application idle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace WelmeLio.Core.WPFGUI.Enhancements.AttachedProperties.WebBrower
{
    public static class WEBBrowserHTML
    {
        #region HTMLProperty
        public static readonly DependencyProperty HTMLProperty =
            DependencyProperty.RegisterAttached("HTML", typeof(string), typeof(WEBBrowserHTML), new PropertyMetadata(OnHTMLChanged));

        public static string GetHTML(DependencyObject dependencyObject)
        {
            return (string)dependencyObject.GetValue(HTMLProperty);
        }

        public static void SetHTML(DependencyObject dependencyObject, string value)
        {
            dependencyObject.SetValue(HTMLProperty, value);
        }

        private static void OnHTMLChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is WebBrowser webBrowser)
                if (!webBrowser.IsLoaded)
                {
                    Watch(webBrowser);
                }
                else
                {
                    Show(webBrowser, e.NewValue as string);
                }
        }
        #endregion

        #region HookedProperty

        /// <summary>
        /// Prevents several Loaded subscriptions while the browser waits to load. It is cleared
        /// when Loaded fires.
        /// </summary>
        private static readonly DependencyProperty HookedProperty =
            DependencyProperty.RegisterAttached("Hooked", typeof(bool), typeof(WEBBrowserHTML), new PropertyMetadata(false));
        #endregion

        #region Methods

        private static void Watch(WebBrowser webBrowser)
        {
            if ((bool)webBrowser.GetValue(HookedProperty)) return;
            webBrowser.SetValue(HookedProperty, true);
            webBrowser.Loaded += WebBrowser_Loaded;
        }

        private static void WebBrowser_Loaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is WebBrowser webBrowser)) return;
            // The handler unhooks and clears the flag first, so a change arriving before a later
            // load can hook again.
            webBrowser.Loaded -= WebBrowser_Loaded;
            webBrowser.SetValue(HookedProperty, false);
            // Deferred to ApplicationIdle, and IsLoaded is checked again there because the browser
            // may have been unloaded in between. GetHTML reads the current value, so several
            // changes before loading collapse to the last one.
            webBrowser.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(
                () =>
                {
                    if (webBrowser.IsLoaded) Show(webBrowser, GetHTML(webBrowser));
                }));
        }

        private static void Show(WebBrowser webBrowser, string docSource)
        {
            // Null or empty input becomes a minimal empty document, so clearing the property
            // blanks the page rather than leaving the previous content.
            if (string.IsNullOrEmpty(docSource)) docSource = "<HTML><body></body></HTML>";

            try
            {
                // Any exception from navigation is caught and dropped, leaving the browser as it
                // was.
                webBrowser.NavigateToString(docSource);
            }
            catch
            {
            }
        }
        #endregion
    }
}
