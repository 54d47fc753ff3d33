/*
 * Code-behind for the open-link dialog, where one Close command binding serves both outcomes. The
 * command parameter decides which: "Open" is enabled only while the view model's link passes URL
 * validation, and it closes with DialogResult true. Any other parameter closes with false after
 * clearing the link.
 */
using WelmeLio.Core.WPFGUI.Areas.OpenLink.ViewModel;
using WelmeLio.Core.WPFGUI.Theme.WindowStyle;
using WelmeLio.Windows.API.Helper;
using System;
using System.Windows;
using System.Windows.Input;

namespace WelmeLio.Core.WPFGUI.Areas.OpenLink.View
{
    /// <summary>
    /// Interaction logic for OpenLinkDialog.xaml
    /// </summary>
    public partial class OpenLinkDialog : ThemeWindow
    {
        #region Constructors

        public OpenLinkDialog()
        {
            InitializeComponent();
            CommandBindings.AddRange(RoutedCommandBindings);
        }

        #endregion Constructors

        #region Protected Methods

        /// <summary>
        /// The owner's icon is copied only when an owner was assigned, and this happens before the
        /// base handler runs.
        /// </summary>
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

        #region Public Properties

        /// <summary>
        /// Provide underlying ViewModel instance
        /// </summary>
        public OpenLinkDialogModel ViewModel
        {
            get
            {
                return (OpenLinkDialogModel)DataContext;
            }
        }

        #endregion Public Properties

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
                    new CommandBinding(ApplicationCommands.Close, ActionClose, CanClose)
                };
                }
                return _routedCommandBindings;
            }
        }

        #endregion Public Commands

        #region Private Methods

        private void ActionClose(object sender, ExecutedRoutedEventArgs e)
        {
            // A null or non-string parameter counts as cancel, because the as-cast yields null.
            if (e.Parameter as string == "Open")
            {
                DialogResult = true;
            }
            else
            {
                DialogResult = false;
                // On cancel, callers that read Link get an empty string rather than the abandoned
                // text.
                ViewModel.LinkReset();
            }

            Close();
        }

        private void CanClose(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Parameter as string == "Open")
            {
                // WPF queries this to enable the Open action, which stays disabled until
                // LinkIsValid returns true.
                e.CanExecute = ViewModel.LinkIsValid();
            }
            else
            {
                e.CanExecute = true;
            }
        }

        #endregion Private Methods
    }
}
