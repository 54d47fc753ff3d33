/*
 * Code-behind for a modal license-check dialog whose work is done by a bound
 * DialogCheckLicenseModel. The routed Close command ends the dialog with DialogResult false. The
 * window also registers with the application mediator for MsgCloseView and closes with the
 * message's result when its own view model is the sender; this is how a successful automatic check
 * closes it. It copies the owner's icon, hides minimize and maximize, and restores and saves its
 * position under the view model's "Position" settings path.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Windows.API.Helper;
using WelmeLio.Core.WPFGUI.Theme.WindowStyle;
using WelmeLio.Core.WPFGUI.Messages;

using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;
using WelmeLio.Core.Architecture.EntityRelationship;

namespace WelmeLio.ApplicationCore.WPF.Areas.CheckLicense
{
    /// <summary>
    /// Interaction logic for DialogCheckLicense.xaml
    /// </summary>
    public partial class DialogCheckLicense : ThemeWindow
	{
		#region Fields

		/// <summary>
		/// Built lazily on first access to RoutedCommandBindings and reused afterwards.
		/// </summary>
		private CommandBindingCollection _routedCommandBindings;

		#endregion
		#region Constructors and Destructors

		public DialogCheckLicense()
		{
			this.InitializeComponent();
			this.Loaded += new RoutedEventHandler(WindowView_Loaded);
			this.Closing += new CancelEventHandler(WindowView_Closing);
			this.Closed += new EventHandler(WindowView_Closed);
			// Close bindings sit on the window, so Close from any child reaches ActionClose. The
			// mediator registration that follows lets the view model close the window without
			// holding a reference to it.
			this.CommandBindings.AddRange(this.RoutedCommandBindings);

            // Initialize
            ApplicationInstance.Current.Mediator.Register<MsgCloseView>(this, MsgCloseView_Handler);
		}

		#endregion

		#region Public Members

		protected override void OnSourceInitialized(EventArgs e)
		{
			if (this.Owner != null)
			{
				this.Icon = this.Owner.Icon;
			}
			// Hide minimize and maximize buttons
			WindowHelper.HideMinimizeAndMaximizeBoxes(this);
			base.OnSourceInitialized(e);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
		}

		/// <summary>
		/// Gets the View's ViewModel
		/// </summary>
		public DialogCheckLicenseModel ViewModel
		{
			// Hard cast of DataContext: another type throws InvalidCastException, while null
			// yields null, which every handler here checks before use.
			get { return (DialogCheckLicenseModel)this.DataContext; }
		}

        /// <summary>
        /// Routed command bindings for button presses
        /// </summary>
		public CommandBindingCollection RoutedCommandBindings
		{
			get
			{
				if (_routedCommandBindings == null)
				{
					_routedCommandBindings = new CommandBindingCollection();
					// With no view model, CanClose leaves CanExecute at its default of false, so
					// Close stays disabled until a DataContext is bound.
					_routedCommandBindings.Add(new CommandBinding(ApplicationCommands.Close, new ExecutedRoutedEventHandler(ActionClose), new CanExecuteRoutedEventHandler(CanClose)));
				}
				return _routedCommandBindings;
			}
		}

		/// <summary>
		/// Close the View
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ActionClose(object sender, ExecutedRoutedEventArgs e)
		{
			if (this.ViewModel == null)
				return;

			// False marks the dialog as dismissed. WPF accepts DialogResult only for a window
			// shown with ShowDialog, and setting it already ends the dialog.
			this.DialogResult = false;
			this.Close();
		}
		private void CanClose(object sender, CanExecuteRoutedEventArgs e)
		{
			if (this.ViewModel == null)
				return;

			e.CanExecute = true;
		}


		/// <summary>
		/// Returns true to tell the mediator the message was handled. Messages from any other
		/// sender, such as another dialog's view model, are declined with false.
		/// </summary>
		private bool MsgCloseView_Handler(object sender, MsgCloseView message)
		{
            // IF valid CLOSE
			if (sender == this.ViewModel)
			{
                // A MsgCloseView(true) from a successful check makes ShowDialog return true to
                // whoever opened the dialog.
                this.DialogResult = message.Result;
				this.Close();
				return true;
			}

			// Failed to handle
			return false;
		}

		#endregion

		private void WindowView_Loaded(object sender, RoutedEventArgs e)
		{
			if (this.ViewModel != null)
			{
				//Load Saved Settings
                WindowPosition settings = new WindowPosition(this.ViewModel.ViewSettings.AddPath("Position"));
				settings.SettingsToWindow(this, true);
			}
		}
		private void WindowView_Closing(object sender, CancelEventArgs e)
		{
		}
		/// <summary>
		/// Saves the position when a view model is bound, then unhooks the handlers.
		/// </summary>
		private void WindowView_Closed(object sender, EventArgs e)
		{
			if (this.ViewModel != null)
			{
				//Save Window&Pane Settings
				WindowPosition settings = new WindowPosition(this.ViewModel.ViewSettings.AddPath("Position"));
				// Written under the same "Position" path that WindowView_Loaded reads, so the next
				// license dialog reopens here.
				settings.WindowToSettings(this);
			}

            // Clean up
            this.Loaded -= new RoutedEventHandler(WindowView_Loaded);
            this.Closing -= new CancelEventHandler(WindowView_Closing);
            this.Closed -= new EventHandler(WindowView_Closed);
		}
    }
}
