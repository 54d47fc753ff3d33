/*
 * Behavior that starts a drag-and-drop operation from an element whose DataContext is IDragable.
 * Pressing the left button captures the mouse and records the start point. Moving past the system
 * minimum drag distance asks the DataContext for drag data and calls DoDragDrop with Copy.
 * Releasing the button or leaving the element cancels the gesture. Each path that ends the gesture
 * calls Reset, which clears the state and releases the capture.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using WelmeLio.Core.MVVM.Interface.DragDrop;

namespace WelmeLio.Core.WPFGUI.Enhancements.Behavior.DragDrop.Behaviors
{
    /// <summary>
    /// FrameworkElement Drag Behavior
    /// </summary>
    public class FrameworkElementDragBehavior : Microsoft.Xaml.Behaviors.Behavior<FrameworkElement>
    {
        /// <summary>
        /// OnAttached
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObject_PreviewMouseLeftButtonDown;
            AssociatedObject.MouseMove += AssociatedObject_MouseMove;
            AssociatedObject.PreviewMouseLeftButtonUp += AssociatedObject_PreviewMouseLeftButtonUp;
            AssociatedObject.MouseLeave += AssociatedObject_MouseLeave;
        }

        /// <summary>
        /// OnDetaching
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObject_PreviewMouseLeftButtonDown;
            AssociatedObject.MouseMove -= AssociatedObject_MouseMove;
            AssociatedObject.PreviewMouseLeftButtonUp -= AssociatedObject_PreviewMouseLeftButtonUp;
            AssociatedObject.MouseLeave -= AssociatedObject_MouseLeave;
        }

        #region Members

        /// <summary>
        /// Press position relative to the element, compared with the pointer on each move.
        /// </summary>
        private Point _positionStartDrag;

        /// <summary>
        /// True only between a captured press and the next Reset.
        /// </summary>
        private bool _mouseDown;

        private void AssociatedObject_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The capture check ignores a second press while a gesture is already under way.
            if (sender is UIElement uiElement &&
                !uiElement.IsMouseCaptured)
            {
                _positionStartDrag = e.GetPosition(uiElement);
                uiElement.CaptureMouse();
                _mouseDown = true;
                // Marking the press handled keeps it from reaching the element's normal mouse-down
                // handling.
                e.Handled = true;
            }
        }

        private void AssociatedObject_MouseMove(object sender, MouseEventArgs e)
        {
            if (sender is UIElement uiElement &&
                _mouseDown &&
                uiElement.IsMouseCaptured)
            {
                var pointInTarget = e.GetPosition(uiElement);

                // DoDragDrop runs the whole drag operation before it returns, so Reset happens
                // after the drop has finished. A DataContext that is not IDragable, or null drag
                // data, still resets the gesture.
                if (IsDragGesture(pointInTarget))
                {
                    if (AssociatedObject.DataContext is IDragable draggable)
                    {
                        var dataObject = draggable.GetDragData();

                        if (dataObject != null) System.Windows.DragDrop.DoDragDrop(AssociatedObject, dataObject, DragDropEffects.Copy);
                    }

                    Reset(uiElement);
                }
            }
        }

        private void AssociatedObject_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is UIElement uiElement &&
                _mouseDown &&
                uiElement.IsMouseCaptured)
            {
                Reset(uiElement);
                e.Handled = true;
            }
        }

        private void AssociatedObject_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is UIElement uiElement &&
                _mouseDown &&
                uiElement.IsMouseCaptured)
            {
                Reset(uiElement);
            }
        }

        /// <summary>
        /// True when either axis moves more than its system minimum. Example: start (10,10), now
        /// (13,16), with both minimums at 4. The horizontal move of 3 is not enough, but the
        /// vertical move of 6 is, so the drag starts.
        /// </summary>
        private bool IsDragGesture(Point point)
        {
            var hGesture = Math.Abs(point.X - _positionStartDrag.X);
            var vGesture = Math.Abs(point.Y - _positionStartDrag.Y);
            var horizontalDrag = hGesture > SystemParameters.MinimumHorizontalDragDistance;
            var verticalDrag = vGesture > SystemParameters.MinimumVerticalDragDistance;
            return horizontalDrag | verticalDrag;
        }

        private void Reset(UIElement uiElement)
        {
            _positionStartDrag = new Point();
            _mouseDown = false;
            uiElement.ReleaseMouseCapture();
        }
        #endregion
    }
}
