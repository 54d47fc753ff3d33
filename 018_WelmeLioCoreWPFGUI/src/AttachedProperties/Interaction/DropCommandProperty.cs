using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.AttachedProperties.Interaction {

    /// <summary>
    /// Allows the drag drop functionality to be done as a command
    /// </summary>
    public static class DropCommandProperty {

        /// <summary>
        /// Declare the DragDrop property, type ICommand
        /// </summary>
        static readonly DependencyProperty DragDropCommandProperty =
            DependencyProperty.RegisterAttached("DragDropCommand",
                                                typeof(ICommand),
                                                typeof(DropCommandProperty),
                                                new PropertyMetadata(DragDropCommandPropertyChangedCallBack));

        /// <summary>
        /// Allows us to set the property
        /// </summary>
        /// <param name="inUIElement">The ui element to set on</param>
        /// <param name="inCommand">The property we want to set</param>
        public static void SetDragDropCommand(this UIElement inUIElement, ICommand inCommand) {
            // Setting a non-null command subscribes the drag and drop handlers. Setting null
            // unsubscribes them again.
            inUIElement.SetValue(DragDropCommandProperty, inCommand);
        }
        static private ICommand GetDragDropCommand(UIElement inUIElement) {
            return (ICommand)inUIElement.GetValue(DragDropCommandProperty);
        }

        /// <summary>
        /// Each change to a non-null value adds the handlers again without removing them. Swapping
        /// one command for another leaves them attached twice.
        /// </summary>
        private static void DragDropCommandPropertyChangedCallBack(DependencyObject inDependencyObject,
                                                                   DependencyPropertyChangedEventArgs inEventArgs) {
            // Only UIElement exposes the drag events, so any other target is ignored.
            if (!(inDependencyObject is UIElement d)) {
                return;
            }

            if (inEventArgs.NewValue == null) {
                d.PreviewDragOver -= uiElement_PreviewDragOver;
                d.DragOver -= uiElement_DragOver;
                d.Drop -= uiElement_Drop;
            } else {
                d.PreviewDragOver += uiElement_PreviewDragOver;
                d.DragOver += uiElement_DragOver;
                d.Drop += uiElement_Drop;
            }
        }

        /// <summary>
        /// The preview and bubbling handlers do the same work. The element sets its own Effects
        /// however the event reaches it, and marking it handled stops parents from overriding the
        /// result.
        /// </summary>
        private static void uiElement_PreviewDragOver(object sender, DragEventArgs args) {
            ProcessDragType(sender as UIElement, args);
            args.Handled = true;
        }

        private static void uiElement_DragOver(object sender, DragEventArgs args) {
            ProcessDragType(sender as UIElement, args);
            args.Handled = true;
        }

        private static void uiElement_Drop(object sender, DragEventArgs args) {
            UIElement uiElement = sender as UIElement;

            //  Fire the command
            GetDragDropCommand(uiElement).Execute(PrepareMessage(uiElement, args));
            args.Handled = true;
        }

        /// <summary>
        /// Effects is reset to None before the check, so a command that refuses the data always
        /// shows the no-drop cursor.
        /// </summary>
        private static void ProcessDragType(UIElement uiElement, DragEventArgs args) {
            //  Check it can be done
            ICommand command = GetDragDropCommand(uiElement);

            //  When it cant do it dont do it
            args.Effects = DragDropEffects.None;
            if (command.CanExecute(PrepareMessage(uiElement, args))) {
                //  Allow the thing to be dropped
                args.Effects = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// The hit test uses the cursor position relative to the element. The view model is
        /// therefore the DataContext of the innermost element under the cursor, not the element
        /// that carries the property.
        /// </summary>
        private static DragDropInfo PrepareMessage(UIElement uiElement, DragEventArgs args) {
            DragDropInfo retVal = new DragDropInfo();

            //  set the location of the drag ie  where did we actually drag to
            Point point = args.GetPosition(uiElement);

            //  Locate the data object
            retVal.DataObject = args.Data;

            //  locate the actually thing we dropped on
            HitTestResult hitResult = VisualTreeHelper.HitTest(uiElement, point);
            // Hitting a non-FrameworkElement, such as a bare Visual, gives a message with the data
            // but a null ViewModel.
            if (!(hitResult.VisualHit is FrameworkElement element)) {
                return retVal;
            }

            retVal.ViewModel = element.DataContext;

            return retVal;
        }

        /// <summary>
        /// This object is passed to both CanExecute and Execute, so commands should expect this
        /// type as their parameter.
        /// </summary>
        public class DragDropInfo {
            public IDataObject DataObject {
                get; set;
            }

            public object ViewModel {
                get; set;
            }
        }
    }
}
