using System.Windows;
using System.Windows.Controls;
using static WelmeLio.Core.Architecture.Service;
using WelmeLio.Core.WPFGUI.Interfaces;
using WelmeLio.Core.WPFGUI.Services;

namespace WelmeLio.Core.WPFGUI.AttachedProperties.Architecture {

    /// <summary>
    /// Attached property that registers the view with the view model registry service when the view is loaded.
    /// Then when the view is un-laoded the reference is removed.
    /// </summary>
    public class RegisterModelBehaviour {

        /// <summary>
        /// Declare the property
        /// </summary>
        public static readonly DependencyProperty RegisterModelProperty =
            DependencyProperty.RegisterAttached("RegisterModel",
                                                typeof(bool),
                                                typeof(RegisterModelBehaviour),
                                                new UIPropertyMetadata(false, OnRegisterModelChanged));

        /// <summary>
        /// Gets the property from an object
        /// </summary>
        /// <param name="contentControl"></param>
        /// <returns></returns>
        public static bool GetRegisterModel(ContentControl contentControl) {
            // The property defaults to false, so unset controls return false and are never
            // registered.
            return (bool)contentControl.GetValue(RegisterModelProperty);
        }

        /// <summary>
        /// Sets the property from an object
        /// </summary>
        /// <param name="contentControl"></param>
        /// <param name="value"></param>
        public static void SetRegisterModel(ContentControl contentControl, bool value) {
            //  set the property on the contentControl
            contentControl.SetValue(RegisterModelProperty, value);
        }

//======================================================================================================================

        /// <summary>
        /// When the model is changed add the loaded and unloaded handlers
        /// </summary>
        /// <param name="depObj"></param>
        /// <param name="e"></param>
        private static void OnRegisterModelChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e) {
            //  is it a content control????
            if (!(depObj is ContentControl contentControl)) {
                // The property is only read as attached to a ContentControl. On other types,
                // setting it has no effect.
                return;
            }
            //  Check to see this is a boolean
            if (!(e.NewValue is bool)) {
                return;
            }

            //  determine to add or remove
            if ((bool)e.NewValue) {
                // Loaded and Unloaded can fire more than once as a control moves in and out of the
                // visual tree. Registration follows each occurrence rather than happening once.
                contentControl.Loaded += OnContentControlLoaded;
                contentControl.Unloaded += OnContentControlUnloaded;
            } else {
                // Setting false only detaches the handlers. It does not unregister a control that
                // has already loaded.
                contentControl.Loaded -= OnContentControlLoaded;
                contentControl.Unloaded -= OnContentControlUnloaded;
            }
        }

        /// <summary>
        /// When loaded call the control loaded on the registry serive
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnContentControlLoaded(object sender, RoutedEventArgs e) {
            // OriginalSource is used instead of sender. Only the control whose own Loaded event
            // fires is registered, not a nested control whose event reached here.
            ContentControl contentControl = e.OriginalSource as ContentControl;

            if (contentControl == null) {
                return;
            }

            // Get the view model registry
            if (!(Locator.Locate<IViewModelRegisteryService>() is ViewModelRegisteryService viewModelRegisteryService)) {
                return;
            }

            viewModelRegisteryService._ControlLoaded(contentControl);
        }

        /// <summary>
        /// When Unloaded call the Control unload inthe registry service
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnContentControlUnloaded(object sender, RoutedEventArgs e) {
            // This mirrors the loaded path, so a control is unregistered by the same instance that
            // registered it.
            ContentControl contentControl = e.OriginalSource as ContentControl;

            if (contentControl == null) {
                return;
            }

            // Get the view model registry
            if (!(Locator.Locate<IViewModelRegisteryService>() is ViewModelRegisteryService viewModelRegisteryService)) {
                return;
            }

            viewModelRegisteryService._ControlUnLoaded(contentControl);
        }
    }
}
