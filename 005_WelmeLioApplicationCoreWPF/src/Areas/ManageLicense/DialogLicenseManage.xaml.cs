/*
 * Hosts the license management dialog: the constructor wires window lifetime events and a Close
 * command binding, Loaded restores the saved window position and selects the first entry in
 * lbLicenses, and Closed saves the position, calls the view model's Close and unhooks the
 * handlers. The view model is read from DataContext, which must hold a DialogLicenseManageModel
 * before Loaded and Closed run or the cast fails.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;
using WelmeLio.Core.WPFGUI.Theme.WindowStyle;
using WelmeLio.Windows.API.Helper;

namespace WelmeLio.ApplicationCore.WPF.Areas.ManageLicense
{
  /// <summary>
  /// Interaction logic for DialogLicenseManage.xaml
  /// </summary>
  public partial class DialogLicenseManage : ThemeWindow
  {
    private CommandBindingCollection _routedCommandBindings;

    public DialogLicenseManage()
    {
      InitializeComponent();

      Loaded += WindowView_Loaded;
      Closing += WindowView_Closing;
      Closed += WindowView_Closed;

      // Adds the lazily built bindings so ApplicationCommands.Close raised from any element in the
      // window ends the dialog.
      CommandBindings.AddRange(RoutedCommandBindings);
    }

    protected override void OnSourceInitialized(System.EventArgs e)
    {
      // The owner's icon is copied only when an owner is set; without one the window keeps its own
      // icon.
      if (Owner != null)
        Icon = Owner.Icon;

      // Runs here because the native window handle exists by the time OnSourceInitialized is
      // called.
      WindowHelper.HideMinimizeAndMaximizeBoxes(this);
      base.OnSourceInitialized(e);
    }

    public DialogLicenseManageModel ViewModel => (DialogLicenseManageModel)DataContext;

    #region Command Bindings

    public CommandBindingCollection RoutedCommandBindings
    {
      get
      {
        // Built on first access and reused afterwards.
        if (_routedCommandBindings == null)
        {
          _routedCommandBindings = new CommandBindingCollection(new[] {
            new CommandBinding(ApplicationCommands.Close, ActionClose, CanClose)
          });
        }

        return _routedCommandBindings;
      }
    }

    private void ActionClose(object sender, ExecutedRoutedEventArgs e)
    {
      // Closing through the command always reports true; WPF only accepts DialogResult on a window
      // shown with ShowDialog.
      DialogResult = true;
      Close();
    }

    private void CanClose(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }

    #endregion Command Bindings

    private void WindowView_Loaded(object sender, RoutedEventArgs e)
    {
      // Position is kept under a "Position" sub path of the view model's settings, the same path
      // Closed writes back to.
      var winPos = new WindowPosition(ViewModel.ViewSettings.AddPath("Position"));
      winPos.SettingsToWindow(this, true);

      // Index 0 is selected only when items exist, so an empty list stays unselected.
      if (lbLicenses.Items.Count > 0)
        lbLicenses.SelectedIndex = 0;
    }

    private void WindowView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
    }

    private void WindowView_Closed(object sender, System.EventArgs e)
    {
      var winPos = new WindowPosition(ViewModel.ViewSettings.AddPath("Position"));
      winPos.WindowToSettings(this);

      // Runs after the position is saved, while DataContext still holds the view model.
      ViewModel.Close();

      // Unhook Events 
      Loaded -= WindowView_Loaded;
      Closing -= WindowView_Closing;
      Closed -= WindowView_Closed;
    }
  }
}
