using WelmeLio.Core.WPFGUI.Enhancements.Behavior.DragDrop.Interface;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using WelmeLio.Core.WPFGUI.Extensions;

namespace WelmeLio.Core.WPFGUI.Enhancements.Behavior.DragDrop.Helper
{
    /// <summary>
    /// Hands dropped file paths up the visual tree to every file-drop handler found, from the drop
    /// source outward.
    /// </summary>
    public static class FileDropRouter
    {
        /// <summary>
        /// A DependencyProperty bound to IFileDropHandler; it holds a reference to the handler updated from the ViewModel.
        /// </summary>
        public static readonly DependencyProperty HandlerProperty = DependencyProperty.RegisterAttached(
            "Handler",  // name of the DependencyProperty
            typeof(IFileDropHandler),  // type of the DependencyProperty
            typeof(FileDropRouter),  // type of the owner
            new PropertyMetadata(null));

        public static void SetHandler(DependencyObject element, IFileDropHandler value)
        {
            if (element == null)
                return;

            element.SetValue(HandlerProperty, value);
        }

        public static IFileDropHandler? GetHandler(DependencyObject element)
        {
            // Returns null when element is null or holds no handler.
            return element?.GetValue(HandlerProperty) as IFileDropHandler;
        }

        public static void Deliver(DependencyObject? source, IDataObject data)
        {
            if (source == null || data == null)
                return;

            // Drop file path not supported
            if (!data.GetDataPresent(DataFormats.FileDrop))
                return;

            // A file drop whose data is not a string array is ignored.
            if (data.GetData(DataFormats.FileDrop) is not string[] paths)
                return;

            Deliver(source, paths);
        }

        public static void Deliver(DependencyObject? source, string[]? paths)
        {
            if (source == null || paths == null || paths.Length == 0)
                return;

            // Loop up the tree: we process the handlers of all parents ignoring possible not handled events
            for (var element = source; element != null && paths.Length > 0; element = element.GetVisualTreeParent())
            {
                // Get the handler to operate on
                var handler = GetHandler(element);
                // An element that implements the interface itself serves as handler when no
                // attached one is set.
                handler ??= element as IFileDropHandler;

                if (handler != null)
                    paths = handler.OfferFiles(paths) ?? Array.Empty<string>();
            }
        }
    }
}
