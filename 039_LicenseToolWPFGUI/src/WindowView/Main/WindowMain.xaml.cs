/*
 * Code-behind for the ribbon main window, bound to a WindowMainModel data context. It restores the
 * window position from the model's view settings and saves it back, and it routes the About,
 * Manage Licenses and Exit commands. Closing is gated by the view model's ConfirmClose. After the
 * window closes, the Closed handler saves the position and then detaches the command bindings and
 * its own event handlers.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using WelmeLio.ApplicationCore.WPF;
using WelmeLio.ApplicationCore.WPF.Commands;
using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.EntityRelationship.Implimentation;
using WelmeLio.Core.MVVM.EntityRelationship.Interface;
using WelmeLio.Core.WPFGUI.Enhancements.AttachedProperties.Interfaces;

using Fluent;

using LicenseTool.ViewModel.WindowModel.Main;

namespace LicenseTool.WPFGUI.WindowView.Main
{
  /// <summary>
  ///   Interaction logic for WindowMain.xaml
  /// </summary>
  public partial class WindowMain : RibbonWindow, IViewModelContainer, IPresenter
  {
    #region Constructors

    public WindowMain()
    {
      this.InitializeComponent();

      this.Loaded += this.WindowMain_Loaded;
      this.Closing += this.WindowView_Closing;
      this.Closed += this.WindowView_Closed;

      // The lazily built bindings are added here, so routed commands raised inside the window
      // reach the Action handlers below.
      this.CommandBindings.AddRange(this.RoutedCommandBindings);
    }

    #endregion Constructors

    #region Public

    /// <summary>
    /// Casts directly, so it throws if the DataContext is not a WindowMainModel. LocalViewModel
    /// returns null in that case instead.
    /// </summary>
    public WindowMainModel ViewModel => (WindowMainModel)this.DataContext;

    #endregion Public

    #region Private Methods

    private void WindowMain_Loaded(object sender, RoutedEventArgs e)
    {
      // Reads the saved position from the same "Position" settings path that WindowView_Closed
      // writes to.
      WindowPosition windowPosition = new WindowPosition(this.ViewModel.ViewSettings.AddPath("Position"));

      windowPosition.SettingsToWindow(this);
    }

    private void WindowView_Closing(object sender, CancelEventArgs e)
    {
      // A false ConfirmClose cancels the close. IsClosing becomes true only when the close goes
      // ahead.
      e.Cancel = !this.ViewModel.ConfirmClose();
      this.IsClosing = !e.Cancel;
    }

    private void WindowView_Closed(object sender, EventArgs e)
    {
      WindowPosition windowPosition = new WindowPosition(this.ViewModel.ViewSettings.AddPath("Position"));

      windowPosition.WindowToSettings(this);

      // Done after the position is stored, so no command binding or event handler of this window
      // stays attached once it has closed.
      this.CommandBindings.Clear();

      this.Loaded -= this.WindowMain_Loaded;
      this.Closing -= this.WindowView_Closing;
      this.Closed -= this.WindowView_Closed;
    }

    #endregion Private Methods

    public BaseViewModel LocalViewModel => this.DataContext as WindowMainModel;

    #region Presenter

    /// <summary>
    /// The window presents its WindowMainModel: the owner window when it presents a model too,
    /// true once a close has passed ConfirmClose.
    /// </summary>
    public IPresenter ParentPresenter => this.Owner as IPresenter;

    public bool IsClosing { get; private set; }

    /// <summary>
    /// A result is given to a modal window as its DialogResult (which closes it); null closes it.
    /// The window holds nothing more to free on Dispose.
    /// </summary>
    public void Close(bool? result)
    {
      if (result.HasValue)
        this.DialogResult = result;
      else
        this.Close();
    }

    public void Dispose()
    {
    }

    #endregion Presenter

    #region Command Handling

    private CommandBindingCollection _routedCommandBindings;

    public CommandBindingCollection RoutedCommandBindings
    {
      get
      {
        // Built on first access and then reused, so the constructor's AddRange and any later
        // reader get the same collection.
        if (this._routedCommandBindings is null)
        {
          this._routedCommandBindings = new CommandBindingCollection
          {
            new CommandBinding(CoreCommands.About, this.ActionAbout),
            new CommandBinding(CoreCommands.ManageLicenses, this.ActionManageLicenses),
            new CommandBinding(CoreCommands.Exit, this.ActionExit)
          };
        }

        return this._routedCommandBindings;
      }
    }

    private void ActionAbout(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
      // Passes the routed command parameter on to the view model's command, so the action itself
      // is carried out in WindowMainModel.
      this.ViewModel.CommandActionAbout.Execute(e.Parameter);
    }

    private void ActionManageLicenses(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
      this.ViewModel.CommandActionManageLicenses.Execute(e.Parameter);
    }

    private void ActionExit(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
    {
      // Goes through the normal window close, so WindowView_Closing still asks ConfirmClose before
      // the window shuts.
      this.Close();
    }

    #endregion Command Handling
  }
}
