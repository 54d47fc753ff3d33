/*
 * Code-behind for the main window, which drives everything through the WindowMainModel held in
 * DataContext. Each DataContext change restores the saved window position from the model's view
 * settings and rebuilds the command bindings that route menu and keyboard commands to the model.
 * Closing asks the model to confirm. After close, the position is written back and the bindings
 * and handlers are removed. Recent-file submenus are rebuilt from the model's MRU lists each time
 * they open, and a custom placement callback positions the current-process popup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using DataStream.WPFGUI.Commands;
using DataStream.WPFGUI.WindowView.Main.Interface;
using WelmeLio.ApplicationCore.WPF.Banner.Interfaces;
using WelmeLio.ApplicationCore.WPF.Commands;
using WelmeLio.ApplicationCore.WPF.Helper;
using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Extensions;
using WelmeLio.Core.WPFGUI.Theme.WindowStyle;

namespace DataStream.WPFGUI.WindowView.Main {
    /// <summary>
    /// Interaction logic for WindowMain.xaml
    /// </summary>
    public partial class WindowMain : ThemeWindow, IBannerWindow{

        /// <summary>
        /// Every handler attached here is detached again in Window_Closed. The placement callback
        /// makes WPF ask GetPopupPlacementProcess for candidate positions whenever
        /// popupCurrentProcess opens.
        /// </summary>
        public WindowMain(){
            this.InitializeComponent();
            this.Loaded += this.Window_Loaded;
            this.Closing += this.Window_Closing;
            this.Closed += this.Window_Closed;
            this.PreviewMouseDoubleClick += this.Window_PreviewMouseDoubleClick;
            this.DataContextChanged += this.Window_DataContextChanged;
            this.popupCurrentProcess.CustomPopupPlacementCallback = this.GetPopupPlacementProcess;
        }

        /// <summary>
        /// This is a hard cast: a DataContext of another type throws InvalidCastException, while a
        /// null DataContext yields null, which most handlers below check for.
        /// </summary>
        public WindowMainModel ViewModel => (WindowMainModel) this.DataContext;

        /// <summary>
        /// Clearing first means bindings never point at a previous model's commands after the
        /// DataContext changes. With no model the window is left with no bindings at all.
        /// </summary>
        private void UpdateCommandBindings(){
            this.CommandBindings.Clear();

            if(this.ViewModel == null)
                return;

            // Each entry routes a command to the matching model command through CommandMap.MapTo.
            // Exit is the only one handled by the window itself, through ActionExit.
            this.CommandBindings.AddRange(new CommandBinding[]{
                CommandMap.MapTo(NavigationExCommands.MessageBarClose, this.ViewModel.CommandMessageBarClose),
                CommandMap.MapTo(NavigationExCommands.NavigateShowLocations, this.ViewModel.CommandShowNavigationPanel),
            
                CommandMap.MapTo(ApplicationExCommands.LocationOpen, this.ViewModel.CommandLocationOpen),
           
                CommandMap.MapTo(DataStreamCommands.DocumentOpen, this.ViewModel.CommandDocumentOpen),
                CommandMap.MapTo(DataStreamCommands.DocumentClose, this.ViewModel.CommandDocumentClose),
                CommandMap.MapTo(DataStreamCommands.DocumentSave, this.ViewModel.CommandDocumentSave),
                CommandMap.MapTo(DataStreamCommands.DocumentSaveAs, this.ViewModel.CommandDocumentSaveAs),
                CommandMap.MapTo(DataStreamCommands.DocumentsSaveAll, this.ViewModel.CommandDocumentSaveAll),

                CommandMap.MapTo(DataStreamCommands.JobNew, this.ViewModel.CommandJobNew),
                CommandMap.MapTo(DataStreamCommands.JobOpen, this.ViewModel.CommandJobOpen),
                CommandMap.MapTo(DataStreamCommands.JobOpen, this.ViewModel.CommandJobOpen),
                CommandMap.MapTo(DataStreamCommands.JobFromFile, this.ViewModel.CommandJobFromFile),
                CommandMap.MapTo(DataStreamCommands.JobFromDirectory, this.ViewModel.CommandJobFromDirectory),
                CommandMap.MapTo(DataStreamCommands.JobBatchFile, this.ViewModel.CommandJobBatchFile),

                CommandMap.MapTo(DataStreamCommands.CleanerNew, this.ViewModel.CommandCleanerNew),
                CommandMap.MapTo(DataStreamCommands.CleanerOpen, this.ViewModel.CommandCleanerOpen),

                CommandMap.MapTo(NavigationExCommands.ShowGuide, this.ViewModel.CommandShowGuide),
                CommandMap.MapTo(NavigationExCommands.ShowSidePanel, this.ViewModel.CommandShowSidePanel),
                CommandMap.MapTo(NavigationExCommands.ShowPreviewPanel, this.ViewModel.CommandShowPreview),
                CommandMap.MapTo(NavigationExCommands.ShowDataDesigner, this.ViewModel.CommandShowDataDesigner),

                CommandMap.MapTo(NavigationExCommands.DataProfilesEdit, this.ViewModel.CommandActionDataProfilesEdit),

                CommandMap.MapTo(CoreCommands.Options, this.ViewModel.CommandActionOptions),
                CommandMap.MapTo(CoreCommands.About, this.ViewModel.CommandActionAbout),
                CommandMap.MapTo(CoreCommands.CheckLicense, this.ViewModel.CommandCheckLicense),
                CommandMap.MapTo(CoreCommands.CheckVersion, this.ViewModel.CommandCheckVersion),
                CommandMap.MapTo(CoreCommands.CheckNetwork, this.ViewModel.CommandCheckNetwork),
                CommandMap.MapTo(CoreCommands.ManageLicenses, this.ViewModel.CommandActionManageLicenses),
                new CommandBinding(CoreCommands.Exit, this.ActionExit)
            });
        }

        // ========================================================================
        // Events
        // ========================================================================

        #region Action Events

        private void ActionExit(object sender, ExecutedRoutedEventArgs e){
            // Close raises Closing, so the model's ConfirmClose can still veto an exit requested
            // through the Exit command.
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e){
        }

        private void Window_Closing(object sender, CancelEventArgs e){
            // The window stays open when ConfirmClose returns false. There is no null check here,
            // so a model must be set before the window can close.
            e.Cancel = !this.ViewModel.ConfirmClose();
        }

        private void Window_Closed(object sender, EventArgs e){
            // Saves the window placement under the "Position" path of the model's view settings,
            // the same path Window_DataContextChanged reads when a model arrives.
            new WindowPosition(this.ViewModel.ViewSettings.AddPath("Position")).WindowToSettings(this);

            // Disable commands
            this.CommandBindings.Clear();

            // Remove Event Handlers
            this.Loaded -= this.Window_Loaded;
            // Each unsubscription mirrors one subscription made in the constructor.
            this.Closing -= this.Window_Closing;
            this.Closed -= this.Window_Closed;
            this.PreviewMouseDoubleClick -= this.Window_PreviewMouseDoubleClick;
            this.DataContextChanged -= this.Window_DataContextChanged;
        }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e){
            // Placement is restored only when there is a model, with 1600 and 1000 handed to
            // SettingsToWindow alongside the window.
            if(this.ViewModel != null)
                new WindowPosition(this.ViewModel.ViewSettings.AddPath("Position")).SettingsToWindow(this, 1600, 1000);

            // This runs even when the new DataContext is null, which leaves the window with no
            // command bindings.
            this.UpdateCommandBindings();
        }

        private void Window_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e){
            // The handler uses the preview event, so it sees double clicks before child controls
            // handle them. Only Ctrl plus double click acts: the window is set to 1000 by 800 and
            // the model's panel widths are reset. A plain double click passes through untouched.
            if((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control){
                WindowHelper.SetToDemoSize(this, 1000, 800);
                
                this.ViewModel?.ResetPanelWidths();
            }
        }

        private void gridMain_OnSizeChanged(object sender, SizeChangedEventArgs e){
            if (this.ViewModel == null)
                return;

            // The model is given the grid's rendered size on every size change, so values it
            // derives from GridWidth and GridHeight follow the window.
            this.ViewModel.GridWidth = this.gridMain.ActualWidth;
            this.ViewModel.GridHeight = this.gridMain.ActualHeight;
        }

        private void RecentJobs_OnSubmenuOpened(object sender, RoutedEventArgs e){
            if (this.ViewModel == null)
                return;

            // The items are rebuilt from JobMRUFiles on every opening, so the submenu reflects the
            // list as it is now. Each entry runs CommandJobOpen with its file name as the
            // parameter, the same command bound to JobOpen.
            if (sender is MenuItem m){
                m.Items.Clear();
                foreach (var recentMRU in this.ViewModel.JobMRUFiles){
                    m.Items.Add(new MenuItem()
                    {
                        Header = new TextBlock()
                        {
                            Text = recentMRU.DisplayName,
                        },
                        Command = this.ViewModel.CommandJobOpen,
                        CommandParameter = recentMRU.FileName
                    });
                }

                // An empty MRU list leaves no items, so a disabled "None" entry stops the submenu
                // from opening blank.
                if(m.Items.Count == 0) {
                    m.Items.Add(new MenuItem(){Header = "None", IsEnabled = false});
                }
            }
        }

        private void RecentCleaners_OnSubmenuOpened(object sender, RoutedEventArgs e){
            if (this.ViewModel == null)
                return;

            // This follows the same pattern as the recent-jobs submenu, built from CleanerMRUFiles
            // and running CommandCleanerOpen with each file name.
            if (sender is MenuItem m){
                m.Items.Clear();
                foreach (var recentMRU in this.ViewModel.CleanerMRUFiles){
                    m.Items.Add(new MenuItem()
                    {
                        Header = new TextBlock()
                        {
                            Text = recentMRU.DisplayName,
                        },
                        Command = this.ViewModel.CommandCleanerOpen,
                        CommandParameter = recentMRU.FileName
                    });
                }

                if(m.Items.Count == 0) {
                    m.Items.Add(new MenuItem(){Header = "None", IsEnabled = false});
              
                }
            }

        }

        private void buttonMessageHistory_Click(object sender, RoutedEventArgs e){
            // Asks the model to show the message history popup, passing true, and does nothing
            // when there is no model.
            this.ViewModel?.ShowMessageHistoryPopup(true);
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (sender is TabControl tabControl) {
                // Get the selected cleaner page
                var cleanerPage = tabControl.SelectedItem as IStreamPage;
                // Only IStreamPage items are handled. The page's UserControl is found by searching
                // the tab control's visual tree for the element whose DataContext is that page
                // object.
                if (cleanerPage != null) {
                    // Find the actual UserControl
                    var pageControl = tabControl
                        .FindVisualChildren<UserControl>(child => (child as FrameworkElement)?.DataContext == cleanerPage)
                        .FirstOrDefault();

                    // If no control is found, focus is left unchanged. Otherwise focusing is
                    // queued at Loaded priority, so it runs after the dispatcher has processed
                    // higher-priority work such as layout for the newly selected tab content.
                    if(pageControl != null) 
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new ThreadStart(() => { pageControl.Focus(); }));
                }
            }
        }
        #endregion

        /// <summary>
        /// WPF tries these candidates in array order and uses the first that fits on screen:
        /// above-left, below-left, above-right, then below-right, with offsets measured from the
        /// target's top-left corner. For example, with a 200x30 target and a 150x100 popup,
        /// below-right is (200-150-10, 30+10) = (40, 40), which puts the popup's right edge 10 px
        /// inside the target's. Above-left is (10, -110), leaving a 10 px gap above the target.
        /// </summary>
        private CustomPopupPlacement[] GetPopupPlacementProcess(Size popupSize, Size targetSize, Point offset){
            var pTR = new CustomPopupPlacement(new Point(targetSize.Width - popupSize.Width - 10, targetSize.Height + 10), PopupPrimaryAxis.Vertical); 
            var pTRHorz = new CustomPopupPlacement(new Point(targetSize.Width - popupSize.Width - 10, -popupSize.Height - 10), PopupPrimaryAxis.Horizontal); 
            var pTL = new CustomPopupPlacement(new Point(10, targetSize.Height + 10), PopupPrimaryAxis.Vertical); 
            var pTLHorz = new CustomPopupPlacement(new Point(10, -popupSize.Height - 10), PopupPrimaryAxis.Horizontal);

            return new CustomPopupPlacement[]{pTLHorz, pTL, pTRHorz, pTR};
        }
        
    }
}
