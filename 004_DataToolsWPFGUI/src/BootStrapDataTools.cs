using System;
using DataTools.WPFGUI.Contract;
using DataTools.WPFGUI.Services;
using DataTools.WPFGUI.WindowView.Main;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.WPF;
using WelmeLio.Core.MVVM.EntityRelationship.Service;

namespace DataTools.WPFGUI
{
  /// <summary>
  /// Data Tools startup: its product and resource services, and its main window.
  /// </summary>
  public class BootStrapDataTools : BootStrapWPF
  {
    public override void RegisterStartupServices()
    {
      RegisterScopedService<IAppProductService, AppProductDataToolsService>();
      base.RegisterStartupServices();
    }

    public override void RegisterServices()
    {
      RegisterScopedService<IDataToolsResourceService, DataToolsResourceService>();
      base.RegisterServices();
    }

    public override void RegisterViews(IViewManagerService viewManager)
    {
      viewManager.Register<WindowMainModel, WindowMain>();
      viewManager.Register<DataApp.Shared.WPFGUI.ViewWindow.DataProfileEdit.WindowEditDataProfileModel, DataApp.Shared.WPFGUI.ViewWindow.DataProfileEdit.WindowEditDataProfile>();
      base.RegisterViews(viewManager);
    }

    /// <summary>
    /// A later start shows the open main window rather than a second one.
    /// </summary>
    public override void StartApplication(IViewManagerService viewManager, bool bFirstInstance, string[] astrArguments)
    {
      WindowMainModel windowMainModel = viewManager.FindView<WindowMainModel>(m => true);
      if (windowMainModel != null)
      {
        viewManager.ShowViewExisting<WindowMainModel>(windowMainModel);
        return;
      }

      viewManager.ShowView<WindowMainModel>(null);
    }
  }
}
