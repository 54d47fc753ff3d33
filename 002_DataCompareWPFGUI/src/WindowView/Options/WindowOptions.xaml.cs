/*
 * Code-behind for the options dialog. It binds the Close command to the view model's
 * CompleteOperation and CanCompleteOperation, restores the window position when the DataContext is
 * set and saves it when the window closes. Closing goes through the model's ConfirmClose, which
 * may ask the user to save, discard or cancel. DialogResult becomes true only when the saved plus
 * pending change total is above zero. Event handlers are attached in the constructor and detached
 * in Closed.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;
using WelmeLio.Core.WPFGUI.Theme.WindowStyle;
using WelmeLio.Windows.API.Helper;

namespace DataCompare.WPFGUI.WindowView.Options
{
	public partial class WindowOptions : ThemeWindow
	{
		/// <summary>
		/// Created lazily by RoutedCommandBindings. The constructor copies its contents into the
		/// window's CommandBindings.
		/// </summary>
		private CommandBindingCollection _routedCommandBindings;

		public WindowOptions()
		{
			InitializeComponent();

			// Register event methods
			Loaded += new RoutedEventHandler(Window_Loaded);
			Closing += new System.ComponentModel.CancelEventHandler(Window_Closing);
			Closed += new EventHandler(Window_Closed);
			DataContextChanged += new DependencyPropertyChangedEventHandler(Window_DataContextChanged);

			// Tell UI to listen to any bound commands
			CommandBindings.AddRange(RoutedCommandBindings);
		}

		/// <summary>
		/// Copies the owner's icon, if there is an owner, and hides the minimize and maximize boxes
		/// before the base handling runs.
		/// </summary>
		protected override void OnSourceInitialized(EventArgs e)
		{
			if (Owner != null)
				Icon = Owner.Icon;

			WindowHelper.HideMinimizeAndMaximizeBoxes(this);

			base.OnSourceInitialized(e);
		}

		public WindowOptionsModel ViewModel {
			get { return (WindowOptionsModel)DataContext; }
		}

		public CommandBindingCollection RoutedCommandBindings {
			get {
				if (_routedCommandBindings == null) {
					_routedCommandBindings = new CommandBindingCollection();
					// Perform standard operations
					_routedCommandBindings.Add(
						new CommandBinding(ApplicationCommands.Close, ActionClose, CanClose));
				}

				return _routedCommandBindings;
			}
		}
		
		#region "Action Methods"

		/// <summary>
		/// The command parameter picks the operation: "Save" saves first. The result is true when
		/// TotalChangeCount is above zero, so one pending change saved here yields true.
		/// </summary>
		private void ActionClose(object sender, ExecutedRoutedEventArgs e)
		{
			DialogResult = ViewModel.CompleteOperation(e.Parameter as string);
			Close();
		}

		#endregion

		#region "Can Methods"

		/// <summary>
		/// CanExecute keeps its default of false while no view model is attached.
		/// </summary>
		private void CanClose(object sender, CanExecuteRoutedEventArgs e)
		{
			// Can't do anything if the view model is missing
			if (ViewModel == null)
				return;

			// For "Save", the command is enabled only when the current change count exceeds the
			// count recorded when Parameters was assigned. Any other parameter is always allowed.
			e.CanExecute = ViewModel.CanCompleteOperation(e.Parameter as string);
		}

		#endregion

		#region "Event Methods"

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{

		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// ConfirmClose returns false only when the user cancels the save prompt, and that
			// cancels the close.
			e.Cancel = ViewModel.ConfirmClose() == false;
			// The null-conditional comparison yields false when the model or its Parameters is
			// null.
			DialogResult = ViewModel?.Parameters?.TotalChangeCount > 0;
		}

		private void Window_Closed(object sender, EventArgs e)
		{
			// Save window position
			new WindowPosition(ViewModel.ViewSettings.AddPath("Position"))
				.WindowToSettings(this);

			// Detaches every handler the constructor attached.
			Loaded -= new RoutedEventHandler(Window_Loaded);
			Closing -= new System.ComponentModel.CancelEventHandler(Window_Closing);
			Closed -= new EventHandler(Window_Closed);
			DataContextChanged -= new DependencyPropertyChangedEventHandler(Window_DataContextChanged);
		}

		/// <summary>
		/// Window placement is read from the model's view settings under "Position", so a
		/// DataContext is required before this runs.
		/// </summary>
		private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Position window
			new WindowPosition(ViewModel.ViewSettings.AddPath("Position"))
				.SettingsToWindow(this, 900, 700);
		}

		/// <summary>
		/// With Ctrl held, Up and Down are marked handled, so those key presses go no further in
		/// the window.
		/// </summary>
		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) {
				switch (e.Key) {
				case Key.Up:
				case Key.Down:
					e.Handled = true;
					return;
				}
			}
		}

		#endregion
	}
}
