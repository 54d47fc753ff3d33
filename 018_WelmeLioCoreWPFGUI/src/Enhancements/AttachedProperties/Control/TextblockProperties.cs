/*
 * Attached properties for text elements. EmFontSize sets an element's font size as a multiple of
 * its window's FontSize. XamlValue fills a TextBlock's Inlines from a XAML fragment and reads them
 * back as XAML. EmFontSize takes effect only once the element is loaded, so its change callback
 * also subscribes to Loaded and the size is computed again at that point.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using WelmeLio.Core.WPFGUI.Extensions;

namespace WelmeLio.Core.WPFGUI.Enhancements.AttachedProperties.Control
{
    public static class TextBlockProperties
    {
        #region Properties

        /// <summary>
        /// The default factor is 12.0 and a change invalidates measure. The value is a multiplier
        /// applied to the window's FontSize, not a size in points.
        /// </summary>
        public static readonly DependencyProperty EmFontSizeProperty =
            DependencyProperty.RegisterAttached("EmFontSize", typeof(double), typeof(TextBlockProperties), new FrameworkPropertyMetadata(12.0, 
                FrameworkPropertyMetadataOptions.AffectsMeasure, EmFontSizeChangedCallback));

        public static readonly DependencyProperty XamlValueProperty =
            DependencyProperty.RegisterAttached("XamlValue", typeof(string), typeof(TextBlockProperties), new FrameworkPropertyMetadata(string.Empty, 
                FrameworkPropertyMetadataOptions.AffectsMeasure, XamlValueChangedCallback));
        #endregion

        #region Methods

        #region EmFontSize
        /// <summary>
        /// SetEmFontSize writes the same value that is already stored, and WPF raises no second
        /// change callback for an unchanged value, so this does not recurse. What it adds is the
        /// UpdateFontSize call.
        /// </summary>
        private static void EmFontSizeChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (dependencyObject is FrameworkElement textblock)
            {
                textblock.Loaded += FrameworkElement_Loaded;
            }

            SetEmFontSize((FrameworkElement) dependencyObject, (double) dependencyPropertyChangedEventArgs.NewValue);
        }

        private static void FrameworkElement_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateFontSize(sender as FrameworkElement);
        }

        public static void SetEmFontSize(FrameworkElement textBlock, double value)
        {
            textBlock.SetValue(EmFontSizeProperty, value);
            UpdateFontSize(textBlock);
        }

        public static double GetEmFontSize(FrameworkElement textBlock)
        {
            return (double) textBlock.GetValue(EmFontSizeProperty);
        }

        /// <summary>
        /// Does nothing when the element is null, not yet loaded, or FindFrameworkParent finds no
        /// Window. Example: a factor of 1.5 in a window with FontSize 12 gives 12 * 1.5 = 18, and
        /// the default factor 12.0 gives 144.
        /// </summary>
        private static void UpdateFontSize(FrameworkElement textBlock)
        {
            if (textBlock == null)
            {
                return;
            }

            if (!textBlock.IsLoaded)
            {
                return;
            }

            var parent = textBlock.FindFrameworkParent<Window>();
            if (parent != null)
            {
                textBlock.SetValue(TextBlock.FontSizeProperty, parent.FontSize * GetEmFontSize(textBlock));
            }
        }
        #endregion EmFontSize

        #region XamlValue
        private static void XamlValueChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            SetXamlValue((TextBlock) dependencyObject, (string) dependencyPropertyChangedEventArgs.NewValue);
        }

        /// <summary>
        /// Existing Inlines are cleared first, so a null or empty value leaves the TextBlock empty.
        /// </summary>
        public static void SetXamlValue(TextBlock textBlock, string value)
        {
            textBlock.Inlines.Clear();
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            // The fragment is wrapped in a Span that declares the WPF presentation namespace, so
            // bare inline markup such as <Bold>x</Bold> parses without its own xmlns. Malformed
            // markup makes XamlReader.Parse throw after the Inlines have already been cleared.
            if (XamlReader.Parse("<Span xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'>" + value + "</Span>") is Inline inline)
            {
                textBlock.Inlines.Add(inline);
            }
        }

        /// <summary>
        /// Returns null when there are no inlines and the serialized inline when there is exactly
        /// one. Otherwise it returns a new Span holding copies of every inline.
        /// </summary>
        public static string GetXamlValue(TextBlock textBlock)
        {
            Inline inline = textBlock.Inlines.FirstInline;
            if (textBlock.Inlines.Count > 1)
            {
                inline = new Span();
                foreach (Inline child in textBlock.Inlines)
                    (inline as Span).Inlines.Add((Inline) XamlReader.Parse(XamlWriter.Save(child)));
            }

            return inline != null ? XamlWriter.Save(inline) : null;
        }
        #endregion XamlValue
        #endregion Methods
    }
}
