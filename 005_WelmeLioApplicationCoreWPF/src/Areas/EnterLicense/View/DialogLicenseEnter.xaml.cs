/*
 * Themed dialog whose Close command is decided by its view model, which must be the DataContext as
 * a DialogLicenseEnterModel or the ViewModel cast throws. The command parameter, as a string, goes
 * to CanCompleteOperation to enable the command and to CompleteOperation to produce the
 * DialogResult before the window closes. Any close that leaves DialogResult other than true calls
 * ResetResult on the view model. After closing, the window detaches its own Closing and Closed
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelmeLio.ApplicationCore.WPF.Areas.EnterLicense.ViewModel;
using WelmeLio.Core.WPFGUI.Visuals.Interop;
using WelmeLio.Core.WPFGUI.Visuals.Theme.WindowStyle;

namespace WelmeLio.ApplicationCore.WPF.Areas.EnterLicense.View
{
    /// <summary>
    /// Interaction logic for DialogLicenseEnter.xaml
    /// </summary>
    public partial class DialogLicenseEnter : ThemeWindow
    {
        #region Fields

        /// <summary>
        /// Created on first read of RoutedCommandBindings, so the constructor and any later reader
        /// share one collection.
        /// </summary>
        private CommandBindingCollection _routedCommandBindings;

        #endregion

        #region ConstructorAndDestructor

        public DialogLicenseEnter()
        {
            this.InitializeComponent();
            this.Closing += WindowView_Closing;
            this.Closed += WindowView_Closed;

            // Reading the property here builds the Close binding, so the command is handled from
            // the start.
            this.CommandBindings.AddRange(this.RoutedCommandBindings);

        }

        #endregion
        
        #region PublicInterface

        /// <summary>
        /// Runs once the native window exists, which is why the owner's icon and the caption box
        /// changes are applied here and not in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            if (this.Owner != null)
            {
                this.Icon = this.Owner.Icon;
            }
            IconHelper.HideMinimizeAndMaximizeBoxes(this);
            base.OnSourceInitialized(e);
        }

        public DialogLicenseEnterModel ViewModel => (DialogLicenseEnterModel)this.DataContext;

        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
                if (this._routedCommandBindings == null)
                {
                    this._routedCommandBindings = new CommandBindingCollection
                    {
                        new CommandBinding(ApplicationCommands.Close,
                                           this.ActionClose,
                                           this.CanClose)
                    };
                }
                return this._routedCommandBindings;
            }
        }
        #endregion

        #region CommandBindings

        private void ActionClose(Object sender, ExecutedRoutedEventArgs e)
        {
            if (this.ViewModel == null)
            {
                return;
            }

            // A parameter that is not a string reaches the view model as null.
            this.DialogResult =  this.ViewModel.CompleteOperation(e.Parameter as String);
            this.Close();


        }
     
        /// <summary>
        /// When there is no view model, CanExecute keeps its default of false, so the Close command
        /// stays disabled.
        /// </summary>
        private void CanClose(Object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.ViewModel == null)
            {
                return;
            }

            e.CanExecute = this.ViewModel.CanCompleteOperation(e.Parameter as String);

        }


        #endregion

        #region EventHandling

        /// <summary>
        /// Window view closing
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Data</param>
        private void WindowView_Closing(Object sender, 
            System.ComponentModel.CancelEventArgs e)
        {
            // DialogResult is nullable, so both false and null trigger the reset; closing from the
            // title bar, for example, leaves it null.
            if (this.DialogResult != true)
            {
                this.ViewModel.ResetResult();
            }
        }


        /// <summary>
        /// Window view closed
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Data</param>
        private void WindowView_Closed(Object sender, EventArgs e)
        {
            // Removing the handlers drops the window's references to its own methods once it has
            // closed.
            this.Closing -= WindowView_Closing;
            this.Closed -= WindowView_Closed;
        }


        #endregion
    }
}
