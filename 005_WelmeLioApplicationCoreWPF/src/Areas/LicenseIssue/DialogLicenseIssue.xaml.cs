/*
 * Code-behind for the license-issue dialog. The Close command is always enabled and closes with
 * DialogResult true. The window also subscribes to MsgCloseView on the application mediator and
 * closes itself with the message's result, but only when its own view model sent the message. The
 * window position is restored on load and saved on close under the "Position" path, each only
 * while a view model is set.
 */
using System;
using System.Windows;
using System.Windows.Input;
using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.WPFGUI.Messages;
using WelmeLio.Core.WPFGUI.Theme.WindowStyle;
using WelmeLio.Windows.API.Helper;

namespace WelmeLio.ApplicationCore.WPF.Areas.LicenseIssue
{
    public partial class DialogLicenseIssue : ThemeWindow
    {
        #region Data Member(s)

        private CommandBindingCollection _routedCommandBindings;

        #endregion

        #region Constructor

        public DialogLicenseIssue()
        {
            InitializeComponent();

            this.Loaded += WindowView_Loaded;
            this.Closing += WindowView_Closing;
            this.Closed += WindowView_Closed;

            CommandBindings.AddRange(RoutedCommandBindings);
            // Lets DialogLicenseIssueViewModel close this window by sending MsgCloseView, for
            // example after a license has been added.
            ApplicationInstance.Current.Mediator.Register<MsgCloseView>(this, MsgCloseView_Handler);
        }

        #endregion

        #region Window Overrides

        protected override void OnSourceInitialized(EventArgs e)
        {
            if (Owner != null)
            {
                // The owner's icon is shown in the imgAppIcon image, not set as the window icon.
                imgAppIcon.Source = Owner.Icon;
            }

            WindowHelper.HideMinimizeAndMaximizeBoxes(this);
            base.OnSourceInitialized(e);
        }

        #endregion

        #region Properties

        public DialogLicenseIssueViewModel ViewModel => (DialogLicenseIssueViewModel)DataContext;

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
            // No view model is consulted here, so closing through the command always reports true.
            DialogResult = true;
            Close();
        }

        private void CanClose(object sender, CanExecuteRoutedEventArgs e)
        {
            // The Close command is enabled at all times, whatever the parameter.
            e.CanExecute = true;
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
        }

        private void WindowView_Closed(object sender, EventArgs e)
        {
            if (ViewModel != null)
            {
                WindowPosition windowPosition = new WindowPosition(ViewModel.ViewSettings.AddPath(@"Position"));
                // Saves under the same "Position" path that WindowView_Loaded reads.
                windowPosition.WindowToSettings(this);
            }

            this.Loaded -= WindowView_Loaded;
            this.Closing -= WindowView_Closing;
            this.Closed -= WindowView_Closed;
        }

        private bool MsgCloseView_Handler(object sender, MsgCloseView message)
        {
            // Compares by reference, so MsgCloseView messages sent by other view models leave this
            // window open and the handler returns false.
            if (sender == ViewModel)
            {
                // The result carried by the message becomes the dialog's result, for example true
                // from ActionAddLicense once a license exists.
                DialogResult = message.Result;
                Close();

                return true;
            }

            return false;
        }

        #endregion
    }
}
