/*
 * Code-behind for the file management window. It wires its own close events, binds the Close
 * routed command to the view model, and turns rename text box keys and focus loss into view model
 * calls. Every handler reaches the view model through DataContext, so the window holds no file
 * logic itself.
 */
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Areas.ManageFiles.ViewModel;
using WelmeLio.Core.WPFGUI.Theme.WindowStyle;
using WelmeLio.Windows.API.Helper;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelmeLio.Core.WPFGUI.Areas.ManageFiles.View
{
    /// <summary>
    /// Interaction logic for WindowManageFiles.xaml
    /// </summary>
    public partial class WindowManageFiles : ThemeWindow
    {
        #region Constructors

        public WindowManageFiles()
        {
            InitializeComponent();

            Closing += WindowView_Closing;
            Closed += WindowView_Closed;

            // RoutedCommandBindings reads ViewModel, so DataContext must already hold a
            // WindowManageFilesModel when InitializeComponent returns; a null DataContext makes
            // the lazy getter throw here.
            CommandBindings.AddRange(RoutedCommandBindings);
        }

        #endregion Constructors

        #region Protected Methods

        protected override void OnSourceInitialized(EventArgs e)
        {
            if (Owner != null)
            {
                Icon = Owner.Icon;
            }

            // remove sizing buttons
            WindowHelper.HideMinimizeAndMaximizeBoxes(this);

            base.OnSourceInitialized(e);
        }

        #endregion Protected Methods

        #region Properties

        /// <summary>
        /// Provide underlying ViewModel instance
        /// </summary>
        public WindowManageFilesModel ViewModel
        {
            get
            {
                // A direct cast: it gives null for a null DataContext and throws
                // InvalidCastException for any other type.
                return (WindowManageFilesModel)DataContext;
            }
        }

        #endregion Properties

        #region Private Fields

        private CommandBindingCollection _routedCommandBindings;

        #endregion Private Fields

        #region Public Commands

        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
                if (_routedCommandBindings == null)
                {
                    _routedCommandBindings = new CommandBindingCollection()
                {
                    CommandMap.MapTo(ApplicationCommands.Close, ViewModel.CommandClose)
                };
                }

                return _routedCommandBindings;
            }
        }

        #endregion Public Commands

        #region Event Handlers

        private void WindowView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // WPF accepts DialogResult only on a window shown with ShowDialog, and a null view
            // model gives a null result. This handler leaves e.Cancel untouched.
            DialogResult = ViewModel?.CheckCloseState(null);
        }

        private void WindowView_Closed(object sender, EventArgs e)
        {
            Closing -= WindowView_Closing;
            Closed -= WindowView_Closed;

            // Unlike the Closing handler, this assumes a non-null view model.
            ViewModel.FileParams = null;
        }

        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            TextBox control = sender as TextBox;

            // Selecting all the text on load lets the first keystroke replace the old name.
            control?.SelectAll();
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handled in the tunnelling preview phase, so Escape is caught before the text box
            // processes it, and marking it handled ends routing.
            if(e.Key == Key.Escape)
            {
                ViewModel.CloseRename(false);
                e.Handled = true;
            }
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ViewModel.CommandRenameSave.Execute(null);
                e.Handled = true;
            }
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the box always closes rename; the flag passed is the save command's current
            // CanExecute result.
            bool canSave = ViewModel.CommandRenameSave.CanExecute(null);

            ViewModel.CloseRename(canSave);
        }

        #endregion Event Handlers
    }
}
