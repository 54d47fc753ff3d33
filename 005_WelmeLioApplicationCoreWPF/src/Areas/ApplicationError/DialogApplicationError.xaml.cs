/*
 * Code-behind for a modal application error dialog whose Close command is delegated to the bound
 * DialogApplicationErrorViewModel. The command parameter string goes to CanCompleteOperation to
 * enable the command, and to CompleteOperation before closing. This lets a "Send" button and a
 * plain close share one command. Like the other dialogs, it copies the owner's icon, hides
 * minimize and maximize, and restores and saves its position under the view model's "Position"
 * settings path.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.ComponentModel;
using WelmeLio.Windows.API.Helper;
using WelmeLio.Core.WPFGUI.Theme.WindowStyle;

using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;

namespace WelmeLio.ApplicationCore.WPF.Areas.ApplicationError
{
    /// <summary>
    /// Interaction logic for DialogApplicationError.xaml
    /// </summary>
    public partial class DialogApplicationError : ThemeWindow
	{
		#region Fields

		/// <summary>
		/// Built lazily by RoutedCommandBindings and reused afterwards, so the window holds a
		/// single Close binding.
		/// </summary>
		private CommandBindingCollection _routedCommandBindings;

		#endregion
		#region Constructors and Destructors

		public DialogApplicationError()
		{
			this.InitializeComponent();
			this.Loaded += new RoutedEventHandler(WindowView_Loaded);
			this.Closing += new CancelEventHandler(WindowView_Closing);
			this.Closed += new EventHandler(WindowView_Closed);
			this.CommandBindings.AddRange(this.RoutedCommandBindings);
		}

		#endregion

		#region Public Members

		protected override void OnSourceInitialized(EventArgs e)
		{
			if (this.Owner != null)
			{
				this.Icon = this.Owner.Icon;
				// imgAppIcon is an element declared in the XAML. It shows the owner's icon only
				// when an Owner was set before the window was shown.
				this.imgAppIcon.Source = this.Owner.Icon;
			}
			// Hide minimize and maximize buttons
			WindowHelper.HideMinimizeAndMaximizeBoxes(this);
			base.OnSourceInitialized(e);
		}

		/// <summary>
		/// Gets the View's ViewModel
		/// </summary>
		public DialogApplicationErrorViewModel ViewModel
		{
			get { return (DialogApplicationErrorViewModel)this.DataContext; }
		}

		public CommandBindingCollection RoutedCommandBindings
		{
			get
			{
				if (_routedCommandBindings == null)
				{
					_routedCommandBindings = new CommandBindingCollection();
					// The CanExecute handler lets WPF disable bound buttons whenever the view
					// model rejects the parameter, for example "Send" without a primary license.
					_routedCommandBindings.Add(new CommandBinding(ApplicationCommands.Close, new ExecutedRoutedEventHandler(ActionClose), new CanExecuteRoutedEventHandler(CanClose)));
				}
				return _routedCommandBindings;
			}
		}

		#endregion


		private void ActionClose(object sender, ExecutedRoutedEventArgs e)
		{
			// If CompleteOperation throws, Close is skipped and the exception is discarded, so the
			// dialog stays open. The boolean result of CompleteOperation is not used.
			try
			{
				//Close this window
                this.ViewModel.CompleteOperation(e.Parameter as string);
				this.Close();
			}
			catch { ;}
		}
		private void CanClose(object sender, CanExecuteRoutedEventArgs e)
		{
            // The view model must be bound here, because it is dereferenced without a null check.
            // Any parameter other than "Send" is allowed.
            e.CanExecute = this.ViewModel.CanCompleteOperation(e.Parameter as string);
		}

		private void browserSource_Navigating(object sender, NavigatingCancelEventArgs e)
		{
		}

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
		private void WindowView_Closed(object sender, EventArgs e)
		{
			//Save Window&Pane Settings
			if (this.ViewModel != null)
			{
                WindowPosition settings = new WindowPosition(this.ViewModel.ViewSettings.AddPath("Position"));
				// Written under the same "Position" path that WindowView_Loaded reads, so a later
				// error dialog reopens at this position.
				settings.WindowToSettings(this);
			}
			this.Loaded -= new RoutedEventHandler(WindowView_Loaded);
			this.Closing -= new CancelEventHandler(WindowView_Closing);
			this.Closed -= new EventHandler(WindowView_Closed);
		}
	}
}
