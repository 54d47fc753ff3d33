/*
 * Behavior that makes an element a drop target for an IDropable DataContext. During DragOver it
 * hit-tests the pointer to find the nearest element whose own DataContext is IDropable or
 * IDropableElement. It then asks the target whether the data can be dropped there, sets the drag
 * effects and highlights that element with a FrameworkElementAdorner. On Drop it hands the data to
 * the target and, for a move, tells the drag source to remove what was dragged. At most one
 * adorner exists at a time; it is tracked with the element it covers and cleared on leave and
 * after each drop.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;
using WelmeLio.Core.MVVM.Interface.DragDrop;
using WelmeLio.Core.WPFGUI.Enhancements.Behavior.DragDrop.Helper;
using WelmeLio.Core.WPFGUI.Extensions;

namespace WelmeLio.Core.WPFGUI.Enhancements.Behavior.DragDrop.Behaviors
{
    /// <summary>
    /// DropBehavior to support DragAndDrop for an Element with an IDropable DataContext
    /// </summary>
    public class FrameworkElementDropBehavior : Microsoft.Xaml.Behaviors.Behavior<FrameworkElement>
    {
        /// <summary>
        /// Property to Adorn the drop target
        /// </summary>
        private bool _adornTarget = true;

        /// <summary>
        /// When false, drops still work but no highlight is drawn.
        /// </summary>
        public bool AdornTarget
        {
            get => _adornTarget;
            set => _adornTarget = value;
        }

        /// <summary>
        /// OnAttached
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            // AllowDrop is set on attach and cleared on detach, so the element receives drag
            // events only while the behavior is attached.
            AssociatedObject.AllowDrop = true;
            AssociatedObject.DragEnter += AssociatedObject_DragEnter;
            AssociatedObject.DragOver += AssociatedObject_DragOver;
            AssociatedObject.DragLeave += AssociatedObject_DragLeave;
            AssociatedObject.Drop += AssociatedObject_Drop;
        }

        /// <summary>
        /// OnDetaching
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.AllowDrop = false;
            AssociatedObject.DragEnter -= AssociatedObject_DragEnter;
            AssociatedObject.DragOver -= AssociatedObject_DragOver;
            AssociatedObject.DragLeave -= AssociatedObject_DragLeave;
            AssociatedObject.Drop -= AssociatedObject_Drop;
        }

        #region Members

        private FrameworkElement _dropableOver;

        private FrameworkElementAdorner _elementAdorner;


        #endregion

        #region Methods

        private void AssociatedObject_DragEnter(object sender, DragEventArgs e)
        {
            // DragEnter is only marked handled here. The effects and the highlight are set in
            // DragOver.
            if (AssociatedObject.DataContext is IDropable)
                e.Handled = true;
        }

        private void AssociatedObject_DragOver(object sender, DragEventArgs e)
        {
            if (AssociatedObject.DataContext is IDropable target)
            {
                var dropElement = FindElement(e);
                // Null when nothing under the pointer qualifies. The target then decides with a
                // null element, and the highlight falls back to the associated element.
                var draggedElement = dropElement?.DataContext as IDropableElement;
                // The "VALMEMEX.DataSource" format carries the drag source. The reference check
                // refuses a drop back onto the object the data came from.
                var source = e.Data.GetData("VALMEMEX.DataSource") as IDragable;

                if (!ReferenceEquals(target, source) &&
                    target.CanDropData(e.Data, draggedElement))
                {
                    // add adorner
                    Adorner_Add(dropElement ?? AssociatedObject);
                    SetDragDropEffects(e, true, target);
                    e.Handled = true;
                }
                else
                {
                    SetDragDropEffects(e, false, target);
                }
            }
        }

        private void AssociatedObject_Drop(object sender, DragEventArgs e)
        {
            if (AssociatedObject.DataContext is IDropable target)
            {
                var dropElement = FindElement(e);
                var draggedElement = dropElement?.DataContext as IDropableElement;
                var source = e.Data.GetData("VALMEMEX.DataSource") as IDragable;

                if (!ReferenceEquals(target, source) &&
                    target.CanDropData(e.Data, draggedElement))
                {
                    // DropData runs before the source is told to remove its copy, so the data is
                    // placed before it is taken away.
                    target.DropData(e.Data, draggedElement);

                    // A move happens only when a source was found, Shift is up and the target
                    // supports moving. Otherwise the drop acts as a copy and the source keeps its
                    // data.
                    if (source != null &&
                        !GeneralHelper.IsShiftPressed() &&
                        target.DropSupportsMove())
                        // notify the drag-source it can remove the dragged data
                        source.RemoveDraggedData(e.Data);

                    e.Handled = true;
                }

                // The highlight is removed after every drop, whether it was accepted or refused.
                Adorner_Remove();
            }
        }

        private void AssociatedObject_DragLeave(object sender, DragEventArgs e)
        {
            if (AssociatedObject.DataContext is IDropable)
            {
                Adorner_Remove();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Window elements are never adorned. The adorner is rebuilt only when the pointer moves to
        /// a different element, so repeated DragOver events reuse one adorner instead of stacking
        /// them.
        /// </summary>
        private void Adorner_Add(FrameworkElement dropElement)
        {
            if (!_adornTarget) return;
            if (dropElement is Window) return;
            if (!ReferenceEquals(_dropableOver, dropElement))
            {
                Adorner_Remove();
                _dropableOver = dropElement;
                // Leaving the highlighted element itself also clears the highlight, which covers
                // moves between child elements inside the associated element.
                _dropableOver.DragLeave += _dropableOver_DragLeave;
                _elementAdorner = new FrameworkElementAdorner(_dropableOver);
            }
        }

        private void _dropableOver_DragLeave(object sender, DragEventArgs e)
        {
            Adorner_Remove();
        }

        /// <summary>
        /// Each half checks for null, so calling this with nothing shown does nothing.
        /// </summary>
        private void Adorner_Remove()
        {
            if (_elementAdorner != null)
            {
                _elementAdorner.Remove();
                _elementAdorner = null;
            }

            if (_dropableOver != null)
            {
                _dropableOver.DragLeave -= _dropableOver_DragLeave;
                _dropableOver = null;
            }
        }

        /// <summary>
        /// An accepted drop ORs Move or Copy into the effects the event arrived with. Move is used
        /// when Shift is up and the target supports moving, Copy otherwise. A refused drop sets
        /// None.
        /// </summary>
        private void SetDragDropEffects(DragEventArgs args, bool canDrop, IDropable dropObject)
        {
            if (canDrop)
            {
                if (!GeneralHelper.IsShiftPressed() && dropObject.DropSupportsMove())
                    args.Effects |= DragDropEffects.Move;
                else
                    args.Effects |= DragDropEffects.Copy;
            }
            else
            {
                args.Effects = DragDropEffects.None;
            }
        }

        private FrameworkElement FindElement(DragEventArgs args)
        {
            // Hit-tests at the pointer position in the associated element's coordinates. A miss
            // returns null.
            var point = args.GetPosition(AssociatedObject);
            var result = VisualTreeHelper.HitTest(AssociatedObject, point);
            var hitTestResult = result?.VisualHit as FrameworkElement;

            if (hitTestResult != null)
                hitTestResult = hitTestResult.FindVisualParent<FrameworkElement>(element =>
                {
                    // ReadLocalValue sees only a DataContext set directly on the element, not one
                    // that is inherited or supplied by a binding. So only elements carrying their
                    // own IDropable or IDropableElement qualify, and ContentPresenters are skipped
                    // even then.
                    var value = element.ReadLocalValue(FrameworkElement.DataContextProperty);
                    var isValid = value is IDropable
                                  || value is IDropableElement;
                    return !(element is ContentPresenter) && isValid;
                });

            return hitTestResult;
        }
        #endregion
    }
}
