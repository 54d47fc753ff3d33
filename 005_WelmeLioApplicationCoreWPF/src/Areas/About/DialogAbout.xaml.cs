/*
 * Code-behind for a modal about dialog. It takes the owner's icon for the title bar and image,
 * hides the minimize and maximize buttons, and closes through the routed Close command with
 * DialogResult true. When a view model is bound as DataContext, the window position is restored on
 * Loaded and written back on Closed under a "Position" sub-path of the view model's settings.
 * After saving, the window detaches its own handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using WelmeLio.Windows.API.Helper;
using WelmeLio.Core.WPFGUI.Theme.WindowStyle;

using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;

namespace WelmeLio.ApplicationCore.WPF.Areas.About
{
    /// <summary>
    /// Interaction logic for DialogAbout.xaml
    /// </summary>
    public partial class DialogAbout : ThemeWindow
	{
		#region Fields

		/// <summary>
		/// Created lazily by RoutedCommandBindings and then reused, so the constructor's AddRange
		/// and any other caller get the same single Close binding.
		/// </summary>
		private CommandBindingCollection _routedCommandBindings;

		#endregion
		#region Constructors and Destructors

		public DialogAbout()
		{
			this.InitializeComponent();
			this.Loaded += new RoutedEventHandler(WindowView_Loaded);
			this.Closing += new CancelEventHandler(WindowView_Closing);
			this.Closed += new EventHandler(WindowView_Closed);
			// The bindings are placed on the window itself, so a Close command raised from any
			// child element routes up and reaches ActionClose.
			this.CommandBindings.AddRange(this.RoutedCommandBindings);
		}

		#endregion

		#region Public Members

		/// <summary>
		/// Runs once the native window handle exists, which the box-hiding helper works on. Owner
		/// must be set before the window is shown for the icon to be copied.
		/// </summary>
		protected override void OnSourceInitialized(EventArgs e)
		{
			if (this.Owner != null)
			{
				this.Icon = this.Owner.Icon;
				this.imgAppIcon.Source = this.Owner.Icon;
			}
			// Hide minimize and maximize buttons
			WindowHelper.HideMinimizeAndMaximizeBoxes(this);
			base.OnSourceInitialized(e);
		}

		/// <summary>
		/// Gets the View's ViewModel
		/// </summary>
		public DialogAboutViewModel ViewModel
		{
			// Hard cast: a DataContext of another type throws InvalidCastException. A null
			// DataContext yields null, which the Loaded and Closed handlers check for.
			get { return (DialogAboutViewModel)this.DataContext; }
		}

		public CommandBindingCollection RoutedCommandBindings
		{
			get
			{
				if (_routedCommandBindings == null)
				{
					_routedCommandBindings = new CommandBindingCollection();
					_routedCommandBindings.Add(new CommandBinding(ApplicationCommands.Close, new ExecutedRoutedEventHandler(ActionClose)));
				}
				return _routedCommandBindings;
			}
		}

		#endregion


		private void ActionClose(object sender, ExecutedRoutedEventArgs e)
		{
			// WPF allows DialogResult only on a window opened with ShowDialog, so the dialog must
			// be shown modally for this to succeed. Setting it already ends the dialog.
			this.DialogResult = true;
			this.Close();
		}

		private void Window_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Holding either Alt key during a double-click makes this handler throw, and the
			// exception leaves the event handler unhandled.
			if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
			{
				throw new Exception("Example Vendor Test Exception");
			}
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
		/// <summary>
		/// Saves the position when a view model is bound, then unhooks the handlers.
		/// </summary>
		private void WindowView_Closed(object sender, EventArgs e)
		{
			if (this.ViewModel != null)
			{
				//Save Window&Pane Settings
				WindowPosition settings = new WindowPosition(this.ViewModel.ViewSettings.AddPath("Position"));
				// Saved under the same "Position" path that WindowView_Loaded reads, so the next
				// instance of the dialog reopens where this one was.
				settings.WindowToSettings(this);
			}

            // Clean up
            this.Loaded -= new RoutedEventHandler(WindowView_Loaded);
            this.Closing -= new CancelEventHandler(WindowView_Closing);
            this.Closed -= new EventHandler(WindowView_Closed);
		}
	}
}
