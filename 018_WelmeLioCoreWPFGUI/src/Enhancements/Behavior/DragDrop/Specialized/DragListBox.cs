/*
 * A list box that starts a drag-and-drop operation from its view model when the user presses on it
 * and moves the pointer past the system drag distance. Button-down records the start point and
 * sets the pending flag. A mouse move checks the distance and, once it is exceeded, asks the
 * DataContext for drag data. Leaving the control or releasing the button abandons the gesture.
 * Each of these paths ends in Reset, which clears the flag and the start point and releases mouse
 * capture.
 */
using WelmeLio.Core.MVVM.Interface.DragDrop;
using WelmeLio.Core.WPFGUI.Enhancements.Behavior.DragDrop.Helper;
using WelmeLio.Core.WPFGUI.Extensions;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Point = System.Windows.Point;

namespace WelmeLio.Core.WPFGUI.Enhancements.Behavior.DragDrop.Specialized
{
    public class DragListBox : ListBox
    {
        private Point _positionStartDrag;
        private bool _mouseDown;

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            Focus();
            // Presses inside hyperlinks, nested user controls, buttons or toggle buttons within an
            // item are left alone, so those controls keep their own click behaviour.
            if (e.OriginalSource is DependencyObject dependencyObject)
            {
                // Don't begin drag on hyper links
                if (dependencyObject.FindLogicalParent<Hyperlink, ListBoxItem>() != null)
                    return;

                // Don't begin drag on controls
                if (dependencyObject.FindVisualParent<UserControl, ListBoxItem>() != null || dependencyObject.FindVisualParent<Button, ListBoxItem>() != null ||
                    dependencyObject.FindVisualParent<ToggleButton, ListBoxItem>() != null)
                    return;
            }

            var mousePos = e.GetPosition(this);
            var hitTestResult = VisualTreeHelper.HitTest(this, mousePos);
            var listBoxItem = hitTestResult?.VisualHit?.FindVisualParent<ListBoxItem>(element => element is not ListBox);

            // For an unselected item or empty space, only the start point is recorded and
            // selection is left to normal handling. The later handlers act only while this list
            // box holds mouse capture.
            if (listBoxItem == null || !listBoxItem.IsSelected)
            {
                _positionStartDrag = mousePos;
                _mouseDown = true;
            }
            else if (!IsMouseCaptured)
            {
                // For an already-selected item, the mouse is captured and the press is marked
                // handled, so a multi-selection survives until a drag can start. Selection is
                // settled on button-up instead.
                _positionStartDrag = mousePos;
                CaptureMouse();
                _mouseDown = true;
                e.Handled = true;
            }

            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (_mouseDown && IsMouseCaptured)
            {
                var mousePos = e.GetPosition(this);

                if (IsDragGesture(mousePos))
                {
                    // Only a DataContext implementing IDragable can supply drag data.
                    if (DataContext is IDragable viewModel)
                    {
                        var data = viewModel.GetDragData();

                        // A null result cancels without a drag. Shift held at this moment chooses
                        // Copy, otherwise Move.
                        if (data != null)
                            System.Windows.DragDrop.DoDragDrop(this, data, GeneralHelper.IsShiftPressed() ? DragDropEffects.Copy : DragDropEffects.Move);
                    }

                    // Runs after DoDragDrop returns or when no data came, so the old start point
                    // cannot trigger a second drag.
                    Reset();
                }
            }

            base.OnMouseMove(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // Leaving the control drops the pending gesture and releases capture.
            if (_mouseDown && IsMouseCaptured)
            {
                Reset();
            }

            base.OnMouseLeave(e);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (_mouseDown && IsMouseCaptured)
            {
                // A plain click on a selected item that never became a drag now narrows the
                // selection to that item. For example, with three items selected, clicking one
                // leaves only it selected. With Shift or Ctrl held, the selection stays as it is.
                if (!GeneralHelper.IsShiftPressed() && !GeneralHelper.IsControlPressed())
                {
                    var mousePos = e.GetPosition(this);
                    var hitTestResult = VisualTreeHelper.HitTest(this, mousePos);
                    var listBoxItem = hitTestResult?.VisualHit?.FindVisualParent<ListBoxItem>(element => element is not ListBox);

                    if (listBoxItem != null)
                    {
                        SelectedItems.Clear();
                        listBoxItem.IsSelected = true;
                    }

                    e.Handled = true;
                }

                Reset();
            }


            base.OnPreviewMouseLeftButtonUp(e);
        }

        /// <summary>
        /// Überprüft ob genügend Bewegung vorgefallen ist um Drag and Drop zu starten.
        /// </summary>
        /// <param name="point">Die aktuelle Position des Cursor</param>
        /// <returns>TRUE = genügend bewegt.</returns>
        private bool IsDragGesture(Point point)
        {
            // Either axis alone is enough. For example, if the threshold is 4, moving from (10,10)
            // to (15,11) gives 5 > 4 horizontally, so a drag begins.
            var hGesture = Math.Abs(point.X - _positionStartDrag.X) > SystemParameters.MinimumHorizontalDragDistance;
            var vGesture = Math.Abs(point.Y - _positionStartDrag.Y) > SystemParameters.MinimumVerticalDragDistance;

            return hGesture || vGesture;
        }

        /// <summary>
        /// Called when a drag finishes, when the mouse leaves and on button-up, so no stale capture
        /// or flag carries into the next press.
        /// </summary>
        private void Reset()
        {
            _positionStartDrag = new Point();
            _mouseDown = false;
            ReleaseMouseCapture();
        }
    }
}
