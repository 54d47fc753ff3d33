/*
 * Drag-over highlight drawn as a rounded rectangle over an element in its adorner layer. Creating
 * an instance attaches it to that layer immediately. Remove hides it and detaches it again.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace WelmeLio.Core.WPFGUI.Enhancements.Behavior.DragDrop.Behaviors
{
    /// <summary>
    /// Adorner
    /// </summary>
    internal class FrameworkElementAdorner : Adorner
    {
        #region Members

        /// <summary>
        /// Null when the element has no adorner layer above it. In that case the adorner is never
        /// shown and each ?. call does nothing.
        /// </summary>
        private readonly AdornerLayer _adornerLayer;

        private readonly SolidColorBrush _brushBackground;

        private readonly SolidColorBrush _brushForeground;

        private readonly Pen _penForground;
        #endregion

        #region Constructors
        /// <summary>
        /// the ctor for the adorner
        /// </summary>
        /// <param name="adornedElement"></param>
        public FrameworkElementAdorner(UIElement adornedElement) : base(adornedElement)
        {
            // Not hit-testable, so drag events still reach the elements beneath the highlight.
            IsHitTestVisible = false;
            IsClipEnabled = false;
            _adornerLayer = AdornerLayer.GetAdornerLayer(AdornedElement);
            _adornerLayer?.Add(this);
            // The brushes come from application resources. FindResource throws if a key is
            // missing, and a resource that is not a SolidColorBrush yields null.
            _brushBackground = Application.Current.FindResource("VALMEMEX.Core.Brushes.DragAdorner.Background") as SolidColorBrush;
            _brushForeground = Application.Current.FindResource("VALMEMEX.Core.Brushes.DragAdorner.Foreround") as SolidColorBrush;
            _penForground = new Pen(_brushForeground, 1.5);
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
            SnapsToDevicePixels = true;
            UseLayoutRounding = false;
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Method to update the adorner
        /// </summary>
        internal void Update()
        {
            _adornerLayer?.Update(AdornedElement);
            Visibility = Visibility.Visible;
        }

        public void Remove()
        {
            Visibility = Visibility.Collapsed;
            _adornerLayer?.Remove(this);
        }

        /// <summary>
        /// Override to Render the Adorner
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // The rectangle spans the adorned element's DesiredSize from its origin. Its corners
            // are rounded by 3 units, it is filled with the background brush, and it is outlined
            // by a 1.5-wide pen.
            var adornedRect = new Rect(AdornedElement.DesiredSize);
            const double radius = 3.0;
            drawingContext.DrawRoundedRectangle(_brushBackground, _penForground, adornedRect, radius, radius);
        }

        #endregion
    }
}
