using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.Enhancements.Behavior.DragDrop.Interaction
{
    /// <summary>
    /// Attached command that rules on drops: CanExecute decides whether dragging over the element
    /// shows a drop effect, Execute performs the drop; both receive a DragDropInfo.
    /// </summary>
    public static class DropCommandProperty
    {
        /// <summary>
        /// To verify that the DataObject could be dropped on the linked uiElement.
        /// </summary>
        /// <param name="inUIElement"></param>
        /// <param name="inCommand"></param>
        public static void SetDragDropCommand(this UIElement inUIElement, ICommand inCommand)
        {
            // Setting a command attaches the drag handlers; setting null detaches them.
            inUIElement.SetValue(DragDropCommandProperty, inCommand);
        }

        /// <summary>
        /// DependencyProperty to link the ICommand from ViewModel to execute on the View.
        /// </summary>
        private static readonly DependencyProperty DragDropCommandProperty = DependencyProperty.RegisterAttached("DragDropCommand", typeof(ICommand), typeof(DropCommandProperty),
            new PropertyMetadata(DragDropCommandPropertyChangedCallBack));

        /// <summary>
        /// To verify that the DataObject could be dropped on the linked uiElement.
        /// </summary>
        /// <param name="uiElement"></param>
        /// <returns></returns>
        private static ICommand GetDragDropCommand(UIElement uiElement)
        {
            return (ICommand)uiElement.GetValue(DragDropCommandProperty);
        }

        /// <summary>
        /// A DependencyPropertyChanged CallBack method.
        /// Called when the property is changed.
        /// </summary>
        /// <param name="inDependencyObject"></param>
        /// <param name="inEventArgs"></param>
        private static void DragDropCommandPropertyChangedCallBack(DependencyObject inDependencyObject, DependencyPropertyChangedEventArgs inEventArgs)
        {
            if (inDependencyObject is not UIElement uiElement)
                return;

            if (inEventArgs.NewValue == null)
            {
                uiElement.PreviewDragOver -= uiElement_PreviewDragOver;
                uiElement.DragOver -= uiElement_DragOver;
                uiElement.Drop -= uiElement_Drop;
            }
            else
            {
                uiElement.PreviewDragOver += uiElement_PreviewDragOver;
                uiElement.DragOver += uiElement_DragOver;
                uiElement.Drop += uiElement_Drop;
            }
        }

        /// <summary>
        /// To preview the drag process and verify that the DataObject would be dropped in the sender object or not.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private static void uiElement_PreviewDragOver(object sender, DragEventArgs args)
        {
            // Marking the preview handled keeps inner elements from seeing DragOver, so the effect
            // is decided here only.
            ProcessDragType(sender as UIElement, args);
            args.Handled = true;
        }

        /// <summary>
        /// To verify that the DataObject would be dropped in the sender object or not in the dragging process.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private static void uiElement_DragOver(object sender, DragEventArgs args)
        {
            ProcessDragType(sender as UIElement, args);
            args.Handled = true;
        }

        /// <summary>
        /// To do the drop process to move the DataObject to the sender object.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private static void uiElement_Drop(object sender, DragEventArgs args)
        {
            var uiElement = sender as UIElement;
            // The command is read from the sender because one static handler serves every element
            // that has the property set.
            GetDragDropCommand(uiElement).Execute(PrepareMessage(uiElement, args));
            args.Handled = true;
        }

        /// <summary>
        /// To verify that the DataObject would be dropped or not in the process.
        /// </summary>
        /// <param name="uiElement"></param>
        /// <param name="args"></param>
        private static void ProcessDragType(UIElement uiElement, DragEventArgs args)
        {
            // Only a refusal changes Effects; when CanExecute is true, the effects offered by the
            // drag source stay.
            if (!GetDragDropCommand(uiElement).CanExecute(PrepareMessage(uiElement, args)))
                args.Effects = DragDropEffects.None;
        }

        /// <summary>
        ///  Deliver the information when lauching it.
        /// </summary>
        /// <param name="uiElement"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        private static DragDropInfo PrepareMessage(UIElement uiElement, DragEventArgs args)
        {
            DragDropInfo dragDropInfo = new();

            var positionToUiElement = args.GetPosition(uiElement);
            dragDropInfo.DataObject = args.Data;

            // The view model is the DataContext of the innermost element under the pointer, e.g. a
            // row inside a list, not that of the element holding the command; when the hit is not
            // a FrameworkElement it stays null.
            if (VisualTreeHelper.HitTest(uiElement, positionToUiElement).VisualHit is FrameworkElement receiveUiElement)
                dragDropInfo.ViewModel = receiveUiElement.DataContext;

            return dragDropInfo;
        }

        /// <summary>
        /// To deliver the needed information.
        /// </summary>
        public class DragDropInfo
        {
            /// <summary>
            /// The DataObject to be dropped.
            /// </summary>
            public IDataObject? DataObject { get; set; }

            /// <summary>
            /// The ViewModel of the target where is being dropped.
            /// </summary>
            public object? ViewModel { get; set; }
        }
    }
}
