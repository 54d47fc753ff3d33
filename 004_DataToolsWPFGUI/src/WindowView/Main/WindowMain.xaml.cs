/*
 * Code-behind for the main ribbon window. The constructor hooks the lifecycle events and the
 * process popup placement. Each DataContext change restores the saved window position and rebuilds
 * the command bindings, which route each command to the matching command of WindowMainModel.
 * Closing asks the view model to confirm. Closed saves the position and then unhooks everything
 * the constructor wired.
 */
using DataTools.WPFGUI.Commands;
using DataTools.WPFGUI.WindowView.Main.Interface;
using Fluent;
using WelmeLio.ApplicationCore.WPF.Banner.Interfaces;
using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.Interface;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;


namespace DataTools.WPFGUI.WindowView.Main
{
  /// <summary>
  /// Interaction logic for WindowMain.xaml
  /// </summary>
  public partial class WindowMain : RibbonWindow, IViewModelContainer, IBannerWindow
  {

    public WindowMain()
    {
      // InitializeComponent must run first, because it creates popupCurrentProcess, which is used
      // a few lines below.
      InitializeComponent();

      Loaded += new System.Windows.RoutedEventHandler(Window_Loaded);
      Closing += new CancelEventHandler(Window_Closing);
      Closed += new System.EventHandler(Window_Closed);
      DataContextChanged += new DependencyPropertyChangedEventHandler(Window_DataContextChanged);

      // This callback supplies the candidate positions used when the popup is placed in custom
      // mode. See GetPopupPlacementProcess.
      popupCurrentProcess.CustomPopupPlacementCallback = GetPopupPlacementProcess;
    }

    /// <summary>
    /// Strong typed view model
    /// </summary>
    public WindowMainModel ViewModel
    {
      // This is a direct cast, so a DataContext of another type throws InvalidCastException, while
      // a null DataContext gives null.
      get
      {
        return (WindowMainModel)this.DataContext;
      }
    }

    /// <summary>
    /// IViewModelContainer implementation.
    /// </summary>
    public BaseViewModel LocalViewModel
    {
      get
      {
        // Unlike ViewModel, the as cast gives null for a DataContext of any other type instead of
        // throwing.
        return this.DataContext as DataTools.WPFGUI.WindowView.Main.WindowMainModel;
      }
    }

    void UpdateCommandBindings()
    {
      // Bindings are cleared first so each DataContext change leaves only those for the current
      // view model. With no view model, the window keeps none.
      CommandBindings.Clear();

      if (ViewModel == null)
        return;

      // Each routed command is mapped to the view model's matching command object. Exit is the
      // only one handled in the window itself.
      this.CommandBindings.AddRange(new CommandBinding[]
      {
        CommandMap.MapTo(NavigationExCommands.MessageBarClose, this.ViewModel.CommandMessageBarClose),
        CommandMap.MapTo(DataToolsCommands.ShowGuide, this.ViewModel.CommandShowInstruction),

      CommandMap.MapTo(DataToolsCommands.OperationStart, this.ViewModel.CommandOperationStart),
        CommandMap.MapTo(DataToolsCommands.OperationStop, this.ViewModel.CommandOperationStop),

        CommandMap.MapTo(NavigationExCommands.DataProfilesEdit, this.ViewModel.CommandActionDataProfilesEdit),

        CommandMap.MapTo(WelmeLio.ApplicationCore.WPF.Commands.CoreCommands.Options, this.ViewModel.CommandActionOptions),
        CommandMap.MapTo(WelmeLio.ApplicationCore.WPF.Commands.CoreCommands.About, this.ViewModel.CommandActionAbout),

        CommandMap.MapTo(WelmeLio.ApplicationCore.WPF.Commands.CoreCommands.CheckNetwork, this.ViewModel.CommandCheckNetwork),
        CommandMap.MapTo(WelmeLio.ApplicationCore.WPF.Commands.CoreCommands.CheckVersion, this.ViewModel.CommandCheckVersion),
        CommandMap.MapTo(WelmeLio.ApplicationCore.WPF.Commands.CoreCommands.ManageLicenses, this.ViewModel.CommandActionManageLicenses),

        new CommandBinding(WelmeLio.ApplicationCore.WPF.Commands.CoreCommands.Exit, ActionExit),
      });
    }

    /// <summary>
    /// Closing goes through the normal path, so Window_Closing can still cancel it.
    /// </summary>
    private void ActionExit(object sender, ExecutedRoutedEventArgs e)
    {
      this.Close();
    }


    void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
    }

    void Window_Closing(object sender, CancelEventArgs e)
    {
      // Closing is cancelled and the window stays open when the view model's ConfirmClose returns
      // false.
      e.Cancel = (ViewModel.ConfirmClose() == false);
    }

    /// <summary>
    /// This runs only after closing was confirmed. The position is written into the view settings
    /// under Position, then the bindings and the four handlers added in the constructor are
    /// removed.
    /// </summary>
    void Window_Closed(object sender, System.EventArgs e)
    {
      // Save position
      new WindowPosition(this.ViewModel.ViewSettings.AddPath("Position"))
        .WindowToSettings(this);

      // Free
      this.CommandBindings.Clear();
      // A fresh delegate instance still unsubscribes, because delegates compare equal by target
      // and method.
      this.Loaded -= new System.Windows.RoutedEventHandler(Window_Loaded);
      this.Closing -= new CancelEventHandler(Window_Closing);
      this.Closed -= new System.EventHandler(Window_Closed);
      this.DataContextChanged -= new DependencyPropertyChangedEventHandler(Window_DataContextChanged);
    }

    /// <summary>
    /// Runs on every DataContext change, reapplying the saved position each time there is a
    /// ViewModel to read ViewSettings from.
    /// </summary>
    void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // Position
      // First run will be smaller window
      if (this.ViewModel != null)
        new WindowPosition(this.ViewModel.ViewSettings.AddPath("Position"))
          .SettingsToWindow(this, 1600, 1000);

      // Bindings are rebuilt on every DataContext change. A change to null leaves them cleared.
      UpdateCommandBindings();
    }

    /// <summary>
    /// Toggle message history
    /// </summary>
    private void buttomMessageHistory_Click(object sender, RoutedEventArgs e)
    {
      // Does nothing when there is no view model.
      ViewModel?.ShowMessageHistoryPopup(true);
    }

    /// <summary>
    /// WPF tries the placements in array order and takes the first that keeps the popup on screen,
    /// so placement4 is preferred. Offsets are measured from the target's top-left corner. For a
    /// 200x30 target and a 100x50 popup: placement4 is (10,-60), above and left-aligned; placement3
    /// is (10,40), below; placement2 is (90,-60), above and right-aligned with a 10 margin;
    /// placement1 is (90,40), below and right-aligned.
    /// </summary>
    private CustomPopupPlacement[] GetPopupPlacementProcess(Size popupSize, Size targetSize, Point offset)
    {
      CustomPopupPlacement placement1 = new CustomPopupPlacement(new Point(targetSize.Width - popupSize.Width - 10, targetSize.Height + 10), PopupPrimaryAxis.Vertical);
      CustomPopupPlacement placement2 = new CustomPopupPlacement(new Point(targetSize.Width - popupSize.Width - 10, -popupSize.Height - 10), PopupPrimaryAxis.Horizontal);
      CustomPopupPlacement placement3 = new CustomPopupPlacement(new Point(10, targetSize.Height + 10), PopupPrimaryAxis.Vertical);
      CustomPopupPlacement placement4 = new CustomPopupPlacement(new Point(10, -popupSize.Height - 10), PopupPrimaryAxis.Horizontal);
      return new CustomPopupPlacement[] { placement4, placement3, placement2, placement1 };
    }
  }
}
