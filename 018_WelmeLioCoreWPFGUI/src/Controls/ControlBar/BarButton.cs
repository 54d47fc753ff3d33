using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using WelmeLio.Core.WPFGUI.Controls.ControlBar.Constant;
using WelmeLio.Core.WPFGUI.Controls.ControlBar.Shared;

namespace WelmeLio.Core.WPFGUI.Controls.ControlBar
{
    /// <summary>
    /// A themed <see cref="Button"/> intended for use on a menu <see cref="Bar"/>. 
    /// Supports picture icons (<c>Icon</c>, <c>LargeIcon</c>).
    /// </summary>
    [ContentProperty("Header")]
    public class BarButton : Button
    {
        public static readonly DependencyProperty SizeProperty;
        public static readonly DependencyProperty HeaderProperty;
        public static readonly DependencyProperty IconProperty;
        public static readonly DependencyProperty LargeIconProperty;

        public BarButton()
        {
        }

        static BarButton()
        {
            // AddOwner shares one property identity with the bar, so a Size set or inherited from
            // the bar applies here without separate registration.
            SizeProperty = BarProperties.SizeProperty.AddOwner(typeof(BarButton));

            HeaderProperty = DependencyProperty.Register("Header",
                typeof(object), typeof(BarButton), new PropertyMetadata(null));

            // Icon and LargeIcon both route through the logical-child handler so element icons
            // join the logical tree for resource lookup and binding.
            IconProperty = DependencyProperty.Register("Icon",
                typeof(object), typeof(BarButton), new PropertyMetadata(OnLogicalChildPropertyChanged));

            LargeIconProperty = DependencyProperty.Register("LargeIcon",
                typeof(object), typeof(BarButton), new PropertyMetadata(OnLogicalChildPropertyChanged));

            // Without this override the button would keep the plain Button style and ignore the
            // themed template keyed to BarButton.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(BarButton),
                new FrameworkPropertyMetadata(typeof(BarButton)));
        }

        /// <summary>
        /// The rendered interface size of the menu bar.
        /// </summary>
        public ButtonSize Size
        {
            get { return (ButtonSize)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        /// <summary>
        /// The text (or general content) the button is labeled with.
        /// </summary>
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// The image (usually a non-vector, bitmap image of size 16x16, 24x24, 32x32 or 48x48)
        /// used for the small button face.
        /// </summary>
        public object Icon
        {
            get { return GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// The image (usually a non-vector, bitmap image of size 16x16, 24x24, 32x32 or 48x48)
        /// thats displayed on the button when the larger <see cref="ButtonSize" /> interface is in effect.
        /// </summary>
        public object LargeIcon
        {
            get { return GetValue(LargeIconProperty); }
            set { SetValue(LargeIconProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        public static void OnLogicalChildPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The handler is public and could be attached to other owners, so a non-BarButton
            // sender is rejected instead of silently ignored.
            var parentObject = (d as BarButton) ??
                               throw new ArgumentException("Argument must be of type ILogicalChildSupport.", nameof(d));

            // Detaching the old icon first frees it to be reused; the removal is unconditional, so
            // an old value owned by another parent is passed here too.
            if (e.OldValue is DependencyObject oldObject)
            {
                parentObject.RemoveLogicalChild(oldObject);
            }

            // Only values with no logical parent are adopted, because WPF allows one logical
            // parent per element and AddLogicalChild would throw or steal an icon already owned
            // elsewhere, for example one shared from resources.
            if (e.NewValue is DependencyObject newObject && LogicalTreeHelper.GetParent(newObject) == null)
            {
                parentObject.AddLogicalChild(newObject);
            }
        }

        /// <summary>
        /// Runs the button's click handlers.
        /// </summary>
        internal void InvokeClick()
        {
            OnClick();
        }
    }
}
