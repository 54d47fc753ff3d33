/*
 * Shows a modal license-fetch window with no system close button or minimize and maximize boxes,
 * which closes through the Close routed command. The command bindings are built once, on first
 * read of RoutedCommandBindings, and added to the window in the constructor. The Close handler
 * sets DialogResult to true before closing. The view model is read from DataContext, and the
 * Closing and Closed handlers unhook themselves once the window has closed.
 */
using WelmeLio.Windows.API.Helper;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace WelmeLio.ApplicationCore.WPF.Areas.LicenseFetch.View {
    /// <summary>Interaction logic for LicenseFetch.xaml</summary>
    public partial class DialogLicenseFetch : Window {
        /// <summary>
        /// Cached by RoutedCommandBindings so that every read returns the same collection.
        /// </summary>
        CommandBindingCollection _routedCommandBindings;

        public DialogLicenseFetch() {
            InitializeComponent();
            this.Closing += WindowView_Closing;
            this.Closed += WindowView_Closed;
            // Reading RoutedCommandBindings here creates the collection, so the window handles
            // Close as soon as it is constructed.
            this.CommandBindings.AddRange(RoutedCommandBindings);
        }

        /// <summary>
        /// Runs once the native window handle exists, which the WindowHelper calls need in order to
        /// change the window's style.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e) {
            if (Owner != null) {
                this.imgAppIcon.Source = Owner.Icon;
            }
            WindowHelper.HideCloseButton(this);
            WindowHelper.HideMinimizeAndMaximizeBoxes(this);
            base.OnSourceInitialized(e);
        }

        #region Properties

        /// <summary>
        /// Returns null when DataContext is null and throws InvalidCastException when it holds
        /// another type.
        /// </summary>
        public ViewModel.DialogLicenseFetchViewModel ViewModel {
            get {
                return (ViewModel.DialogLicenseFetchViewModel)this.DataContext;
            }
        }

        #region Bindable commands

        // We are going to use an explicit list of command bindings, rather than implicit XAML-driven command bindings
        public CommandBindingCollection RoutedCommandBindings {
            get {
                if (_routedCommandBindings == null) {
                    _routedCommandBindings = new CommandBindingCollection() {
                        new CommandBinding(
                            ApplicationCommands.Close,
                            new ExecutedRoutedEventHandler(ActionClose),
                            new CanExecuteRoutedEventHandler(CanClose)),
                    };
                }

                return _routedCommandBindings;
            }
        }
        #endregion
        #endregion

        #region Command Implementations
        private void ActionClose(object sender, ExecutedRoutedEventArgs e) {
            // Setting DialogResult only succeeds on a window shown with ShowDialog; on a modeless
            // window WPF throws InvalidOperationException.
            this.DialogResult = true;
            this.Close();
        }

        private void CanClose(object sender, CanExecuteRoutedEventArgs e) {
            // Always true, so controls bound to Close are never disabled.
            e.CanExecute = true;
        }
        #endregion

        #region Dtor
        /// <summary>Window unloading and ready to be closed. (Closing event).</summary>
        private void WindowView_Closing(object sender, CancelEventArgs e) {
        }

        /// <summary>Window has closed. (Closed event)</summary>
        private void WindowView_Closed(object sender, EventArgs e) {
            // Detaching both handlers drops the window's references to its own handlers once it
            // can no longer close again.
            this.Closing -= WindowView_Closing;
            this.Closed -= WindowView_Closed;
        }
        #endregion
    }
}
