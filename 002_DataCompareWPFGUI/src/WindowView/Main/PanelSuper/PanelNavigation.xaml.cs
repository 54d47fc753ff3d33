/*
 * Code-behind for a WPF user control that connects routed commands to commands on its view model,
 * and adjusts focus, selection and layout for a search box, expanders, tree items and an edit
 * popup. The constructor adds a lazily built, cached set of command bindings to the control's own
 * bindings. Each binding looks up the view model from DataContext when it runs, so a DataContext
 * set after construction is still used.
 */
using DataCompare.WPFGUI.Commands;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Extensions;
using WelmeLio.Core.WPFGUI.Extensions.Interface;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DataCompare.WPFGUI.WindowView.Main.PanelSuper {
	public partial class PanelNavigation : UserControl, IFocusableElement {
		/// <summary>
		/// Cache for ViewCommandBindings, filled on its first read.
		/// </summary>
		private CommandBindingCollection _commandBindings;

		public PanelNavigation() {
			InitializeComponent();
			// Reading ViewCommandBindings here builds the collection, so routed commands that
			// reach this control are handled by it.
			CommandBindings.AddRange(ViewCommandBindings);
		}

		/// <summary>
		/// Null when DataContext is unset or of another type; the binding lambdas then pass null to
		/// CommandMap.
		/// </summary>
		public PanelNavigationModel ViewModel => DataContext as PanelNavigationModel;

		void IFocusableElement.UpdateFocus() {
			// Selecting before focusing leaves the existing search text highlighted, so typing
			// replaces it.
			searchText.SelectAll();
			searchText.Focus();
		}

		public CommandBindingCollection ViewCommandBindings {
			get {
				// After the first build, every read returns the same instance.
				if (_commandBindings == null) {
					// The trailing boolean differs between bindings and is passed to CommandMap
					// unchanged in both the execute and can-execute handlers.
					_commandBindings = new CommandBindingCollection {
						new CommandBinding(
							DocumentCommands.CompareOpen,
							(sender, args) => CommandMap.Exceute(sender, args, ViewModel?.CommandCompareOpen),
							(sender, args) => CommandMap.CanExceute(sender, args, ViewModel?.CommandCompareOpen)
						),
						new CommandBinding(
							DocumentCommands.DocumentSendLeft,
							(sender, args) => CommandMap.Exceute(sender, args, ViewModel?.CommandDocumentSendLeft),
							(sender, args) => CommandMap.CanExceute(sender, args, ViewModel?.CommandDocumentSendLeft)
						),
						new CommandBinding(
							DocumentCommands.DocumentSendRight,
							(sender, args) => CommandMap.Exceute(sender, args, ViewModel?.CommandDocumentSendRight),
							(sender, args) => CommandMap.CanExceute(sender, args, ViewModel?.CommandDocumentSendRight)
						),
						new CommandBinding(
							ApplicationExCommands.LocationClose,
							(sender, args) => CommandMap.Exceute(sender, args, ViewModel?.CommandLocationClose, false),
							(sender, args) => CommandMap.CanExceute(sender, args, ViewModel?.CommandLocationClose, false)
						),
						new CommandBinding(
							ApplicationExCommands.LocationRefresh,
							(sender, args) => CommandMap.Exceute(sender, args, ViewModel?.CommandLocationRefresh, false),
							(sender, args) => CommandMap.CanExceute(sender, args, ViewModel?.CommandLocationRefresh, false)
						),
						new CommandBinding(
							ApplicationExCommands.LocationReveal,
							(sender, args) => CommandMap.Exceute(sender, args, ViewModel?.CommandLocationReveal, true),
							(sender, args) => CommandMap.CanExceute(sender, args, ViewModel?.CommandLocationReveal, true)
						),
						new CommandBinding(
							ApplicationExCommands.LocationCopyPath,
							(sender, args) => CommandMap.Exceute(sender, args, ViewModel?.CommandLocationCopyPath, false),
							(sender, args) => CommandMap.CanExceute(sender, args, ViewModel?.CommandLocationCopyPath, false)
						),
						new CommandBinding(
							ApplicationExCommands.LocationCopyPathRelative,
							(sender, args) => CommandMap.Exceute(sender, args, ViewModel?.CommandLocationCopyPathRelative, true),
							(sender, args) => CommandMap.CanExceute(sender, args, ViewModel?.CommandLocationCopyPathRelative, true)
						),
						new CommandBinding(
							ApplicationExCommands.LocationRename,
							(sender, args) => CommandMap.Exceute(sender, args, ViewModel?.CommandLocationRename, true),
							(sender, args) => CommandMap.CanExceute(sender, args, ViewModel?.CommandLocationRename, true)
						),
						new CommandBinding(
							ApplicationExCommands.LocationDelete,
							(sender, args) => CommandMap.Exceute(sender, args, ViewModel?.CommandLocationDelete, true),
							(sender, args) => CommandMap.CanExceute(sender, args, ViewModel?.CommandLocationDelete, true)
						),
					};
				}

				return _commandBindings;
			}
		}

		private void Expander_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
			// Handling the preview event moves focus to the expander before its child elements
			// receive the mouse press.
			if (sender is Expander expander) expander.Focus();
		}

		#region TreeView Handling

		private void TreeItem_OnMouseDown(object sender, MouseButtonEventArgs e) {
			// A click inside an item's template selects the nearest TreeViewItem above the clicked
			// element; if there is none, nothing changes.
			var foundParent = (sender as FrameworkElement).FindVisualParent<TreeViewItem>();
			if (foundParent != null) foundParent.IsSelected = true;
		}

		private void Expander_OnLoaded(object sender, RoutedEventArgs e) {
			var parent = sender as Expander;
			if (parent != null) {
				// Stretching the ContentPresenter that FindVisualChild returns lets the content
				// fill the expander's width; if none is found, nothing changes.
				var presenter = parent.FindVisualChild<ContentPresenter>();
				if (presenter != null) presenter.HorizontalAlignment = HorizontalAlignment.Stretch;
			}
		}
		#endregion

		private void PopupEdit_OnOpened(object sender, EventArgs e) {
			var popup = sender as System.Windows.Controls.Primitives.Popup;
			System.Windows.Controls.TextBox textBox = null;

			// Only a popup that is still open is processed.
			if (popup != null && popup.IsOpen) {
				// When Opened fires, the popup content may not be in the visual tree yet; running
				// the lookup at Loaded priority lets layout happen first so the TextBox can be
				// found.
				Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(() => {
					textBox = popup.FindVisualChild<TextBox>();

					if (textBox != null) {
						// The text is selected before focusing, as in UpdateFocus, so typing
						// replaces it.
						textBox.SelectAll();
						textBox.Focus();
						Keyboard.Focus(textBox);
					}
				}));
			}
		}
	}
}
