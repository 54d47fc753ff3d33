/*
 * Boots the license tool's WPF application by overriding the BootStrapWPF hooks. The three
 * registration overrides add their own entry and then call the base implementation.
 * StartApplication shows the main window, reusing one that is already open, and CloseApplication
 * only delegates to the base.
 */
using System;
using System.Windows;

using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.WPF;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WPFGUI.Interfaces;
using WelmeLio.Core.MVVM.EntityRelationship.Service;

using LicenseTool.ViewModel;
using LicenseTool.ViewModel.WindowModel.Main;
using LicenseTool.WPFGUI.Services;

namespace LicenseTool.WPFGUI
{
  public class BootStrapLicenseTool : BootStrapWPF
  {
    public override void RegisterStartupServices()
    {
      // Registered before the base startup services, making AppProductLicenseCheckService the
      // IAppProductService implementation.
      ZoneApplication.Current.Services.RegisterService<IAppProductService, AppProductLicenseCheckService>(false);
      base.RegisterStartupServices();
    }

    public override void RegisterServices()
    {
      ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();
      base.RegisterServices();
    }

    public override void RegisterViews(IViewManagerService viewManager)
    {
      viewManager.Register<WindowMainModel, WindowView.Main.WindowMain>();
      base.RegisterViews(viewManager);
    }

    public override void StartApplication(IViewManagerService viewManager, bool bFirstInstance, string[] astrArguments)
    {
      // The predicate accepts any model, so an already open main window is shown again instead of
      // a second one being created.
      WindowMainModel windowMainModel = viewManager.FindView<WindowMainModel>(m => true);

      if (windowMainModel != null)
      {
        viewManager.ShowViewExisting<WindowMainModel>(windowMainModel);
        return;
      }

      viewManager.ShowView<WindowMainModel>(null);
    }

    public override void CloseApplication(Exception expError, bool slaveExit)
    {
      base.CloseApplication(expError, slaveExit);
    }
  }
}
