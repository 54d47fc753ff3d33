/*
 * Code-behind for the license-entry dialog. The Close command goes through the view model:
 * CanCompleteOperation decides from the command's string parameter whether closing is allowed, and
 * CompleteOperation supplies the DialogResult. On load the window restores its position from the
 * view settings under "Position", and on close it writes the position back to the same path. If
 * the window closes without a true DialogResult, the view model's result is reset.
 */
using System;
using System.Windows;
using System.Windows.Input;
using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;
using WelmeLio.Core.WPFGUI.Theme.WindowStyle;
using WelmeLio.Windows.API.Helper;

namespace WelmeLio.ApplicationCore.WPF.Areas.EnterLicense
{
    public partial class DialogLicenseEnter : ThemeWindow
    {
        #region Data Member(s)

        /// <summary>
        /// Filled once by RoutedCommandBindings, so every read returns the same collection.
        /// </summary>
        private CommandBindingCollection _routedCommandBindings;

        #endregion

        #region Constructor

        public DialogLicenseEnter()
        {
            InitializeComponent();

            this.Loaded += WindowView_Loaded;
            this.Closing += WindowView_Closing;
            this.Closed += WindowView_Closed;

            // Attaches the bindings to the window so ApplicationCommands.Close raised inside the
            // view reaches ActionClose and CanClose.
            CommandBindings.AddRange(RoutedCommandBindings);
        }

        #endregion

        #region Window Overrides

        protected override void OnSourceInitialized(EventArgs e)
        {
            // The owner's icon is taken only when the dialog has an owner; without one the window
            // keeps its own icon.
            if (Owner != null) this.Icon = Owner.Icon;
            WindowHelper.HideMinimizeAndMaximizeBoxes(this);

            base.OnSourceInitialized(e);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Casts DataContext: it is null when no DataContext is set, and an InvalidCastException is
        /// thrown when DataContext holds another type.
        /// </summary>
        public DialogLicenseEnterModel ViewModel => (DialogLicenseEnterModel)DataContext;

        #endregion

        #region Command Bindings

        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
                if (_routedCommandBindings == null)
                {
                    _routedCommandBindings = new CommandBindingCollection
                    {
                        new CommandBinding(ApplicationCommands.Close, ActionClose, CanClose),
                    };
                }

                return _routedCommandBindings;
            }
        }

        private void ActionClose(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel == null)
                return;

            // A non-string command parameter reaches the view model as null. The view model's
            // answer becomes the DialogResult that the Closing handler checks.
            DialogResult = ViewModel.CompleteOperation(e.Parameter as string);
            Close();
        }

        private void CanClose(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
                return;

            // Without a view model, CanExecute keeps its default of false, so the Close command
            // stays disabled.
            e.CanExecute = ViewModel.CanCompleteOperation(e.Parameter as string);
        }

        #endregion

        #region Event Handler(s)

        private void WindowView_Loaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                WindowPosition windowPosition = new WindowPosition(ViewModel.ViewSettings.AddPath(@"Position"));
                windowPosition.SettingsToWindow(this);
            }
        }

        private void WindowView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //==================================================================
            //  If we are not closing after successfull shutdown must reset
            //  that we have close without a key!
            //==================================================================
            if (DialogResult.GetValueOrDefault(false) == false)
            {
                // Runs whenever DialogResult is null or false, for example when the title-bar
                // close button is used. Only a true result set in ActionClose keeps the view
                // model's result.
                ViewModel.ResetResult();
            }
        }

        private void WindowView_Closed(object sender, EventArgs e)
        {
            // Writes to the same "Position" path that WindowView_Loaded read, so the next dialog
            // opens where this one was left.
            WindowPosition windowPosition = new WindowPosition(ViewModel.ViewSettings.AddPath(@"Position"));
            windowPosition.WindowToSettings(this);

            // Detaches the handlers added in the constructor once the window has closed.
            this.Loaded -= WindowView_Loaded;
            this.Closing -= WindowView_Closing;
            this.Closed -= WindowView_Closed;
        }

        #endregion
    }
}
