using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Messages;
using WelmeLio.ApplicationCore.WPF.Services;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.Architecture.EntityRelationship.Resources;
using ModelMediator = WelmeLio.Core.Architecture.ZoneManager.Resources.ModelMediator;
using WelmeLio.Core.Architecture.Settings;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.EntityRelationship.Interface;
using WelmeLio.Core.WPFGUI.EntityRelationship.Helper;
using WelmeLio.Core.WPFGUI.EntityRelationship.Implimentation;

namespace WelmeLio.ApplicationCore.WPF.ViewModel
{
	/// <summary>
	/// Perform the view model thing
	/// </summary>
	public abstract class BaseWindowViewModel : BaseViewModelPresenter
	{
		// User view settings
		private Setting					_settingView;
		private IAppEnvironmentService	_appEnvironmentService;	
		private IAppFacilitiesService	_facilitiesService;
		private IAppProductService		_appProductService;
		private IAppLicenseService		_appLicenseService;

		/// <summary>
		///		Initialises a new instance of the <see cref="BaseWindowViewModel"/> class.
		/// </summary>
		protected BaseWindowViewModel()
		{
			// Both constructors register the same handler, so every window view model receives
			// licence changes.
			ApplicationInstance.Current.Mediator.Register<MsgLicenseChanged>(this, Handler_LicenseChanged);
		}

		/// <summary>
		/// Initialises a new instance of the <see cref="BaseWindowViewModel"/> class.
		/// </summary>
		/// <param name="parentViewModel">Parent view model</param>
		protected BaseWindowViewModel(IViewModel parentViewModel) : base(parentViewModel)
		{
			ApplicationInstance.Current.Mediator.Register<MsgLicenseChanged>(this, Handler_LicenseChanged);
		}

		/// <summary>
		/// Initialises a new instance of the <see cref="BaseWindowViewModel"/> class in a zone.
		/// </summary>
		/// <param name="zone">Zone whose mediator and registry the window uses</param>
		protected BaseWindowViewModel(ZoneBase zone) : this()
		{
			Zone = zone;
		}

		private ZoneBase _zone;

		/// <summary>
		/// The zone the window lives in; the hooks run only when it really changes.
		/// </summary>
		public ZoneBase Zone
		{
			get => _zone;
			protected set
			{
				if (!ReferenceEquals(_zone, value))
				{
					OnZoneChanging();
					_zone = value;
					OnZoneChanged();
				}
			}
		}

		protected virtual void OnZoneChanging()
		{
		}

		/// <summary>
		/// A new area of the window's zone (of the application's without one), for a page the
		/// window opens.
		/// </summary>
		public ZoneArea AreaZone => new ZoneArea(Zone ?? ZoneApplication.Current);

		/// <summary>
		/// True outside the running application (a designer).
		/// </summary>
		public static bool InDesignMode() => BaseCoreViewModel.InDesignMode();

		protected virtual void OnZoneChanged()
		{
		}

		/// <summary>
		///		[v] Dispose of our service references
		/// </summary>
		protected override void DisposeObject()
		{
			ParentMediator?.UnRegister(this);
			ApplicationInstance.Current.Mediator.UnRegister(this);
			_appEnvironmentService = null;
			_facilitiesService = null;
			_appProductService = null;
			_appLicenseService = null;

			base.DisposeObject();
		}

		public AppEnvironmentInteractiveService InteractiveService
		{
			get
			{
				return AppEnvironment as AppEnvironmentInteractiveService;
			}
		}


		public ModelMediator ParentMediator
		{
			get
			{
				return ModelHelper.FindParentPresenterWith<IViewModelMain>(Presenter)?.Mediator;
			}
		}

		/// <summary>
		/// [v] Gets the View Settings for " this view model type
		/// </summary>
		public Setting ViewSettings
		{
			get
			{
				if (_settingView == null)
				{
					// The settings path is per type, such as View\MainViewModel, so all instances
					// of one view model type share it.
					string		strPath = @"View\" + GetType().Name;
					_settingView = AppFacilities.UserSettings.AddPath(strPath);
				}
				return _settingView;
			}
		}

		/// <summary>
		/// [v] Gets a reference to the application environment interface
		/// </summary>
		public IAppEnvironmentService AppEnvironment
		{
			get
			{
				if (_appEnvironmentService == null)
				{
					// Service references are located once and cached until DisposeObject clears
					// them. The next access after that locates them again.
					_appEnvironmentService = ApplicationInstance.Current.Services.Locate<IAppEnvironmentService>();
				}
				return _appEnvironmentService;
			}
		}

		/// <summary>
		/// [v] Gets a reference to the facilities service
		/// </summary>
		public IAppFacilitiesService AppFacilities
		{
			get
			{
				if (_facilitiesService == null)
				{
					_facilitiesService = ApplicationInstance.Current.Services.Locate<IAppFacilitiesService>();
				}
				return _facilitiesService;
			}
		}

		/// <summary>
		/// [v] Gets a reference to the product service
		/// </summary>
		public IAppProductService AppProduct
		{
			get
			{
				if (_appProductService == null)
				{
					_appProductService = ApplicationInstance.Current.Services.Locate<IAppProductService>();
				}
				return _appProductService;
			}
		}

		/// <summary>
		/// [v] Gets a reference to the license service
		/// </summary>
		public IAppLicenseService AppLicenses
		{
			get
			{
				if (_appLicenseService == null)
				{
					_appLicenseService = ApplicationInstance.Current.Services.Locate<IAppLicenseService>();
				}
				return _appLicenseService;
			}
		}

		protected virtual void OnLicenseChanged(MsgLicenseChanged licenseChanged)
		{
		}

		protected override void OnPresenterChanging()
		{
			base.OnPresenterChanging();
		}

		protected override void OnPresenterChanged()
		{
			// A window model built without a zone gets an area of the application's when its view is shown.
			if (Presenter != null && Zone == null)
				Zone = new ZoneArea(ZoneApplication.Current);

			base.OnPresenterChanged();
		}

		private bool Handler_LicenseChanged(object sender, MsgLicenseChanged licenseChanged)
		{
			OnLicenseChanged(licenseChanged);
			// This always reports the message as handled, whatever the override does.
			return true;
		}
	}
}
