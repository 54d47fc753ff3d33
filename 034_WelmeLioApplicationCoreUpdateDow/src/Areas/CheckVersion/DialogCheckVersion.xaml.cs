/*
 * Code-behind for the version-check dialog. It links the window's Close command and a mediator
 * subscription to its DialogCheckVersionModel data context, so either the Close button or a
 * MsgCloseView from that model ends the dialog with a result. Closing the window disposes the
 * model.
 */
using System;
using System.Windows;
using System.Windows.Input;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WPFGUI.Messages;
using WelmeLio.Windows.API.Helper;
using WelmeLio.Core.WPFGUI.Theme.WindowStyle;



namespace WelmeLio.ApplicationCore.UpdateDownload.Areas.CheckVersion
{
    public partial class DialogCheckVersion : ThemeWindow
    {
        #region Construction

        public DialogCheckVersion()
        {
            InitializeComponent();
            // Adding these bindings lets ApplicationCommands.Close, when raised inside this
            // window, reach ActionClose and CanClose.
            CommandBindings.AddRange(RoutedCommandBindings);
            // The mediator passes every MsgCloseView to MsgCloseView_Handler, and the handler
            // checks the sender, so only this window's own model can close it this way.
            ZoneApplication.Current.Mediator.Register<MsgCloseView>(this, MsgCloseView_Handler);
        }

        #endregion
        #region Properties

        public DialogCheckVersionModel ViewModel
        {
            // Throws InvalidCastException if DataContext holds another type, and returns null when
            // no DataContext is set.
            get { return (DialogCheckVersionModel) DataContext; }
        }

        private CommandBindingCollection _routedCommandBindings;

        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
                // Built on the first read and cached, so later reads return the same collection
                // with its single Close binding.
                if (_routedCommandBindings == null)
                {
                    _routedCommandBindings = new CommandBindingCollection
                    {
                        new CommandBinding(ApplicationCommands.Close, ActionClose, CanClose)
                    };
                }

                return _routedCommandBindings;
            }
        }

        #endregion
        #region Message handlers

        private void ActionClose(object sender, ExecutedRoutedEventArgs e)
        {
            // "Done" once the check has answered (the model holds its version) keeps the prompt's
            // answer for the caller; "Done" after a failed or refused check, or "Cancel", reports false.
            DialogResult = (ViewModel.NewVersion != null) && (ViewModel.TrackerDownload == null);
            Close();
        }

        private void CanClose(object sender, CanExecuteRoutedEventArgs e)
        {
            // Close stays available even while a check or download is still running.
            e.CanExecute = true;
        }

        private bool MsgCloseView_Handler(object sender, MsgCloseView message)
        {
            // Returns true after closing the dialog with the message's Result. Messages from any
            // other sender are ignored and return false.
            if (sender == ViewModel)
            {
                DialogResult = message.Result;
                Close();
                return true;
            }
            return false;
        }

        #endregion

        protected override void OnSourceInitialized(EventArgs e)
        {
            // WPF raises SourceInitialized once the native window handle exists, so changes to the
            // title-bar boxes can be made at this point.
            this.HideMinimizeAndMaximizeBoxes();
        
            base.OnSourceInitialized(e);
            
        }

        protected override void OnClosed(EventArgs e)
        {
            // Disposing the model cancels a version check or download still running.
            ViewModel?.Dispose();

            base.OnClosed(e);
        }
    }
}
