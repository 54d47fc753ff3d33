/*
 * Extends the WPF ToolTip so it can show an icon, a header, shortcut text and body text in four
 * named parts of its control template. The four values are held as dependency properties, and the
 * static constructor ties the control to a default style keyed by its own type, whose template
 * supplies the parts. OnApplyTemplate finds and caches the parts, then UpdateControls copies the
 * property values into them. Each CLR setter also calls UpdateControls, so later changes reach the
 * parts, while changes made before the template exists wait for OnApplyTemplate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Controls = System.Windows.Controls;

namespace WelmeLio.Core.WPFGUI.Controls
{
    /// <summary>
    /// This class should provide full control over the ToolTip class making it easier to utilize.
    /// 
    /// Properties + examples:
    ///     x Icon
    ///         <control:ApplicationToolTip Icon="BitmapSource/Image"></control:ApplicationToolTip>
    ///     x Header
    ///         <control:ApplicationToolTip Header="Title Text"></control:ApplicationToolTip>
    ///     x ShortCut
    ///         <control:ApplicationToolTip ShortCut="Ctrl + /"/>
    ///     x Body
    ///         <control:ApplicationToolTip Body="Body Text"></control:ApplicationToolTip>
    /// </summary>
    [TemplatePart(Name = PART_TooltipIcon, Type = typeof(Image))]
    [TemplatePart(Name = PART_TooltipHeader, Type = typeof(TextBlock))]
    [TemplatePart(Name = PART_TooltipShortCut, Type = typeof(TextBlock))]
    [TemplatePart(Name = PART_TooltipContents, Type = typeof(TextBlock))]
    public class ApplicationToolTip : ToolTip
    {
        #region Template Parts
        /// <summary>
        /// These strings must match the x:Name values in the control template, because
        /// GetTemplateChild looks the parts up by name.
        /// </summary>
        private const string PART_TooltipIcon = "PART_TooltipIcon";
        private const string PART_TooltipHeader = "PART_TooltipHeader";
        private const string PART_TooltipShortCut = "PART_TooltipShortCut";
        private const string PART_TooltipContents = "PART_TooltipContents";
        #endregion

        #region Variables
        /// <summary>
        /// Cached template parts, null until OnApplyTemplate runs, and still null if the template
        /// lacks a part or gives it another type.
        /// </summary>
        private Image _iconControl = null;
        private TextBlock _headerBlock = null;
        private TextBlock _shortCutBlock = null;
        private TextBlock _contentsBlock = null;
        #endregion

        #region Dependency Properties
        /// <summary>
        /// Each property defaults to null and registers no change callback, so UpdateControls runs
        /// only from the CLR setters below and from OnApplyTemplate.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(ApplicationToolTip), new UIPropertyMetadata(null, null));
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(ApplicationToolTip), new UIPropertyMetadata(null, null));
        public static readonly DependencyProperty ShortCutProperty = DependencyProperty.Register("ShortCut", typeof(string), typeof(ApplicationToolTip), new UIPropertyMetadata(null, null));
        public static readonly DependencyProperty BodyProperty = DependencyProperty.Register("Body", typeof(string), typeof(ApplicationToolTip), new UIPropertyMetadata(null, null));
        #endregion

        #region Construction
        static ApplicationToolTip()
        {
            // Makes WPF look up a style keyed by ApplicationToolTip instead of the base ToolTip
            // style, so this control gets its own template with the named parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ApplicationToolTip), new FrameworkPropertyMetadata(typeof(ApplicationToolTip)));
        }
        #endregion

        #region Accessors
        #region Icon
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set
            {
                SetValue(IconProperty, value);
                // Pushes the new value into the template parts at once; if the template is not
                // applied yet, the call returns without effect.
                UpdateControls();
            }
        }
        #endregion

        #region Header
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set
            {
                SetValue(HeaderProperty, value);
                UpdateControls();
            }
        }
        #endregion

        #region ShortCut
        public string ShortCut
        {
            get { return (string)GetValue(ShortCutProperty); }
            set
            {
                SetValue(ShortCutProperty, value);
                UpdateControls();
            }
        }
        #endregion

        #region Body
        public string Body
        {
            get { return (string)GetValue(BodyProperty); }
            set
            {
                SetValue(BodyProperty, value);
                UpdateControls();
            }
        }
        #endregion
        #endregion

        #region Methods
        /// <summary>
        /// Happens when the ToolTip is opened.
        /// <param name="sender">Represents the object who raised this event</param>
        /// <param name="e">Represents the event args for this event</param>
        /// </summary>
        private void OnToolTipOpened(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Happens when the ToolTip is closed.
        /// <param name="sender">Represents the object who raised this event</param>
        /// <param name="e">Represents the event args for this event</param>
        /// </summary>
        private void OnToolTipClosed(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Overrides the base's OnApplyTemplate method to exend functionality. 
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The base call comes first so the template's visual tree exists before its parts are
            // looked up.
            base.OnApplyTemplate();

            // The as cast gives null rather than throwing when a part is missing or is of the
            // wrong type.
            _iconControl = GetTemplateChild(PART_TooltipIcon) as Image;
            _headerBlock = GetTemplateChild(PART_TooltipHeader) as TextBlock;
            _shortCutBlock = GetTemplateChild(PART_TooltipShortCut) as TextBlock;
            _contentsBlock = GetTemplateChild(PART_TooltipContents) as TextBlock;

            // Applies any values that were set before the template existed.
            UpdateControls();
        }

        /// <summary>
        /// Updates the controls based on the data model's properties. 
        /// </summary>
        private void UpdateControls()
        {
            // All four parts are needed, and if any one is missing none are updated; for example,
            // a template without the shortcut block leaves the icon and header empty too.
            if (_iconControl == null ||
                _headerBlock == null ||
                _shortCutBlock == null ||
                _contentsBlock == null)
            {
                return;
            }

            // A null icon or a null or empty string clears the part rather than leaving the
            // earlier value in place.
            if (_iconControl == null || Icon == null)
                _iconControl.Source = null;
            else
                _iconControl.Source = Icon;

            if (_headerBlock == null || string.IsNullOrEmpty(Header))
                _headerBlock.Text = string.Empty;
            else
                _headerBlock.Text = Header;

            if (_shortCutBlock == null || string.IsNullOrEmpty(ShortCut))
                _shortCutBlock.Text = string.Empty;
            else
                _shortCutBlock.Text = ShortCut;

            if (_contentsBlock == null || string.IsNullOrEmpty(Body))
                _contentsBlock.Text = string.Empty;
            else
                _contentsBlock.Text = Body;

            // Only the icon and body collapse when they are empty; the header and shortcut blocks
            // stay visible with empty text. For example, Header "Save" with a null Body shows
            // "Save" and collapses the body block.
            _iconControl.Visibility = _iconControl.Source == null ? Visibility.Collapsed : Visibility.Visible;
            _contentsBlock.Visibility = string.IsNullOrEmpty(_contentsBlock.Text) ? Visibility.Collapsed : Visibility.Visible;
        }
        #endregion
    }
}
