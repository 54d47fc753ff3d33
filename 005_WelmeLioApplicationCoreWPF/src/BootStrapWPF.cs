using System;
using WelmeLio.ApplicationCore.Boot;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Services;
using WelmeLio.ApplicationCore.WPF.Areas.About;
using WelmeLio.ApplicationCore.WPF.Areas.ApplicationError;
using WelmeLio.ApplicationCore.WPF.Areas.CheckLicense;
using WelmeLio.ApplicationCore.WPF.Areas.CheckNetwork;
using WelmeLio.ApplicationCore.WPF.Areas.CheckVersion;
using WelmeLio.ApplicationCore.WPF.Areas.EnterLicense;
using WelmeLio.ApplicationCore.WPF.Areas.LicenseIssue;
using WelmeLio.ApplicationCore.WPF.Areas.ManageLicense;
using WelmeLio.ApplicationCore.WPF.ErrorHandlers;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.ApplicationCore.WPF.Services;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.EntityRelationship.Service;
using WelmeLio.Core.WPFGUI.Services;
using WelmeLio.Core.WPFGUI.Services.Contract;
using IAppExternalProductService = WelmeLio.ApplicationCore.WPF.Interfaces.IAppExternalProductService;
using AppExternalProductService = WelmeLio.ApplicationCore.WPF.Services.AppExternalProductService;

namespace WelmeLio.ApplicationCore.WPF
{
	/// <summary>
	/// Boot strap shared by the WPF programs: the standard desktop services and dialogs. A product
	/// registers its own services before calling the base, its views in RegisterViews, and opens its
	/// main window in StartApplication with the view manager.
	/// </summary>
	public class BootStrapWPF : BootStrapBase
	{
		public override void RegisterStartupServices()
		{
			RegisterScopedService<IAppEnvironmentService, AppEnvironmentInteractiveService>();
			RegisterScopedService<IAppFacilitiesService, AppFacilitiesService>();
			RegisterScopedService<IAppLicenseService, AppLicenseService>();
		}

		public override void RegisterServices()
		{
			// One online service answers both the plain and the interactive interface.
			AppOnlineInteractiveService onlineService = new AppOnlineInteractiveService();
			RegisterScopedService<IAppOnlineInteractiveService, AppOnlineInteractiveService>(onlineService);
			RegisterScopedService<IAppOnlineService, AppOnlineInteractiveService>(onlineService);

			RegisterScopedService<IAppUpdateService, AppUpdateService>();
			RegisterScopedService<IAppExternalProductService, AppExternalProductService>();
			RegisterScopedService<IViewManagerService, ViewManagerDesktopService>();
			// Created now: it answers the dialog messages from its constructor on.
			RegisterScopedService<IAppCoreGUIService, AppCoreGUIService>(new AppCoreGUIService());

			RegisterViews(ZoneApplication.Current.Services.Locate<IViewManagerService>());
		}

		public override void UnRegisterServices()
		{
			ZoneApplication.Current.Services.Remove<IAppCoreGUIService>();
			ZoneApplication.Current.Services.Remove<IViewManagerService>();
			ZoneApplication.Current.Services.Remove<IAppExternalProductService>();
			ZoneApplication.Current.Services.Remove<IAppUpdateService>();
			ZoneApplication.Current.Services.Remove<IAppOnlineService>();
			ZoneApplication.Current.Services.Remove<IAppLicenseService>();
			ZoneApplication.Current.Services.Remove<IAppFacilitiesService>();
			ZoneApplication.Current.Services.Remove<IAppEnvironmentService>();
			ZoneApplication.Current.Services.Remove<IAppProductService>();
		}

		public override void InitialiseApplication()
		{
			// Unhandled errors are shown to the user after the base's environment capture.
			base.InitialiseApplication();
			ErrorHandlers.Add(new ErrorDialog());
			// The product's saved theme is applied once its services are up, before its first window.
			ZoneApplication.Current.Services.TryLocate<IAppVisualService>()?.ApplyCurrentTheme();
		}

		/// <summary>
		/// The standard dialogs the interactive environment service opens by their view models.
		/// </summary>
		public virtual void RegisterViews(IViewManagerService viewManager)
		{
			viewManager.Register<DialogAboutViewModel, DialogAbout>();
			viewManager.Register<DialogApplicationErrorViewModel, DialogApplicationError>();
			viewManager.Register<DialogCheckLicenseModel, DialogCheckLicense>();
			viewManager.Register<DialogCheckNetworkModel, DialogCheckNetwork>();
			viewManager.Register<DialogCheckVersionModel, DialogCheckVersion>();
			viewManager.Register<DialogLicenseEnterModel, DialogLicenseEnter>();
			viewManager.Register<DialogLicenseIssueViewModel, DialogLicenseIssue>();
			viewManager.Register<DialogLicenseManageModel, DialogLicenseManage>();
		}

		/// <summary>
		/// Services start only with the first instance; a later start just reaches the product's
		/// StartApplication, which shows its window.
		/// </summary>
		public override void StartApplication(Boolean bFirstInstance, String[] astrArguments)
		{
			if (bFirstInstance)
			{
				base.StartApplication(bFirstInstance, astrArguments);
			}
			StartApplication(ZoneApplication.Current.Services.Locate<IViewManagerService>(), bFirstInstance, astrArguments);
		}

		public virtual void StartApplication(IViewManagerService viewManager, bool bFirstInstance, string[] astrArguments)
		{
		}
	}
}
