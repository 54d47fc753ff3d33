/*
 * Hosts the data builder window and links it to its view model, which arrives through DataContext
 * rather than the constructor. Each time the data context changes, the saved window position is
 * restored from the view model's settings and the command bindings are rebuilt for the new view
 * model. Closing asks the view model to confirm, and once closed the position is saved to the same
 * settings path and all handlers are detached.
 */
using System;
using System.Windows;
using System.Windows.Input;
using DataStream.WPFGUI.Commands;
using WelmeLio.ApplicationCore.WPF.Banner.Interfaces;
using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Theme.WindowStyle;
using WelmeLio.Windows.API.Helper;

namespace DataStream.WPFGUI.WindowView.DataBuilder
{
    public partial class WindowDataBuilder : ThemeWindow, IBannerWindow
    {
        public WindowDataBuilder()
        {
            InitializeComponent();

            Loaded += WindowDataBuilder_Loaded;
            Closing += Window_Closing;
            Closed += Window_Closed;
            DataContextChanged += Window_DataContextChanged;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // Copies the owner's icon when there is an owner; the native window exists at this
            // point, so the minimize and maximize boxes can be hidden here.
            if (Owner != null)
                Icon = Owner.Icon;

            WindowHelper.HideMinimizeAndMaximizeBoxes(this);
            base.OnSourceInitialized(e);
        }

        /// <summary>
        /// Null while DataContext is unset; the cast throws if DataContext holds another type.
        /// </summary>
        public WindowDataBuilderModel ViewModel => (WindowDataBuilderModel)base.DataContext;

        private void UpdateCommandBindings()
        {
            // Clearing first drops bindings left from a previous view model; with no view model
            // the window keeps no bindings at all, Close included.
            CommandBindings.Clear();

            if (ViewModel == null)
                return;

            CommandBindings.AddRange(
                new[]
                {
                    CommandMap.MapTo(NavigationExCommands.ShowSidePanel, ViewModel.CommandShowSidePanel),
                    CommandMap.MapTo(DataStreamCommands.CleanerOpen, ViewModel.CommandCleanerOpen),
                    new CommandBinding(ApplicationCommands.Close, ActionExit)
                });
        }

        private void ActionShowSidePanel(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel == null)
                return;

            ViewModel.CommandShowSidePanel.Execute(e.Parameter);
        }

        private void CanShowSidePanel(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
                return;

            e.CanExecute = ViewModel.CommandShowSidePanel.CanExecute(e.Parameter);
        }

        private void ActionExit(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        private void WindowDataBuilder_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The window stays open when ConfirmClose returns false.
            e.Cancel = !ViewModel.ConfirmClose();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Saves the window position under "Position", the same settings path read back when
            // the data context changes.
            new WindowPosition(ViewModel.ViewSettings.AddPath("Position")).WindowToSettings(this);

            CommandBindings.Clear();

            Loaded -= WindowDataBuilder_Loaded;
            Closing -= Window_Closing;
            Closed -= Window_Closed;
            DataContextChanged -= Window_DataContextChanged;
        }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The position is restored only when a view model is present.
            if (ViewModel != null)
                new WindowPosition(ViewModel.ViewSettings.AddPath("Position")).SettingsToWindow(this, 1600, 1000);
            UpdateCommandBindings();
        }
    }
}
