/*
 * Code-behind for the version-check dialog, matching the network-check window: it binds Close,
 * closes when its own view model sends MsgCloseView, and restores and saves its position under the
 * view model's "Position" settings. Unlike the network dialog, Close is always enabled and does
 * not depend on a view model.
 */
using WelmeLio.ApplicationCore.WPF.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.CheckVersion.Messages;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.WPFGUI.Messages;
using WelmeLio.Core.WPFGUI.Theme.WindowStyle;
using WelmeLio.Windows.API.Helper;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;

namespace WelmeLio.ApplicationCore.WPF.Areas.CheckVersion
{
    public partial class DialogCheckVersion : ThemeWindow
    {
        private CommandBindingCollection _routedCommandBindings;
        public DialogCheckVersion()
        {
            InitializeComponent();
            Loaded += WindowView_Loaded;
            Closing += WindowView_Closing;
            Closed += WindowView_Closed;
            // Reading RoutedCommandBindings creates the single Close binding on first use.
            CommandBindings.AddRange(RoutedCommandBindings);
            // Message listeners
            ApplicationInstance.Current.Mediator.Register<MsgCloseView>(this, MsgCloseView_Handler);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            if (Owner != null)
                Icon = Owner.Icon;
            // Remove the minimize and maximize boxes
            WindowHelper.HideMinimizeAndMaximizeBoxes(this);
            base.OnSourceInitialized(e);
        }

        public DialogCheckVersionModel ViewModel
        {
            get { return (DialogCheckVersionModel)DataContext; }
        }

        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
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

        #region Command Responders

        private void ActionClose(object sender, ExecutedRoutedEventArgs e)
        {
            // Closing through the Close command always reports a false dialog result.
            DialogResult = false;
            Close();
        }

        private void CanClose(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion

        #region Message Listeners
        /// <summary>
        /// DialogCheckVersionModel.ActionInstall sends MsgCloseView(true) with itself as sender;
        /// that matches here, so the dialog closes with a true result.
        /// </summary>
        private bool MsgCloseView_Handler(object sender, MsgCloseView message)
        {
            if (sender == ViewModel)
            {
                DialogResult = message.Result;
                Close();
                return true;
            }
            return false;
        }
        #endregion

        #region Event Methods

        private void WindowView_Loaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                WindowPosition win = new WindowPosition(ViewModel.ViewSettings.AddPath("Position"));
                win.SettingsToWindow(this, true);
            }
        }

        private void WindowView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Saves the position to the same path WindowView_Loaded reads from, then detaches the
        /// lifecycle handlers.
        /// </summary>
        private void WindowView_Closed(object sender, EventArgs e)
        {
            if (ViewModel != null)
            {
                WindowPosition win = new WindowPosition(ViewModel.ViewSettings.AddPath("Position"));
                win.WindowToSettings(this);
            }
            Loaded -= WindowView_Loaded;
            Closing -= WindowView_Closing;
            Closed -= WindowView_Closed;
        }
        #endregion
    }
}
