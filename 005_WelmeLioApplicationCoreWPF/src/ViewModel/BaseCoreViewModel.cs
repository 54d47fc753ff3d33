/*
 * A base for view models in a zoned WPF application that lazily locates four application services
 * from the current ZoneApplication's service registry and caches each in a field on first access.
 * Per-view user settings are created on first read, under a path built from the concrete subclass
 * name, through the facilities service. Disposal drops the cached service references before
 * passing on to the base disposal.
 */
using System.Windows;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Architecture.Settings;
using WelmeLio.Core.WPFGUI.ViewModel;

namespace WelmeLio.ApplicationCore.WPF.ViewModel
{
    public abstract class BaseCoreViewModel : BaseViewModelZoned
    {
        /// <summary>
        /// Cached settings node; it stays null until ViewSettings is first read, and DisposeObject
        /// does not reset it.
        /// </summary>
        private Setting _settingView;

        private IAppEnvironmentService _appEnvironmentService;
        private IAppFacilitiesService _facilitiesService;
        private IAppProductService _appProductService;
        private IAppLicenseService _appLicenseService;
        
        protected BaseCoreViewModel()
        {
        }

        protected BaseCoreViewModel(ZoneBase zone) : base(zone)
        {
        }

        protected override void DisposeObject()
        {
            // After these are cleared, a property read made after disposal locates its service
            // again.
            _appEnvironmentService = null;
            _facilitiesService = null;
            _appProductService = null;
            _appLicenseService = null;

            base.DisposeObject();
        }

        public Setting ViewSettings
        {
            get
            {
                if (_settingView == null)
                {
                    // GetType returns the runtime subclass, so a subclass named MainViewModel
                    // yields View\MainViewModel, and all instances of one subclass request the
                    // same path.
                    string path = $"View\\" + GetType().Name;
                    _settingView = AppFacilities.UserSettings.AddPath(path);
                }

                return _settingView;
            }
        }

        public static bool InDesignMode()
        {
            // Also returns true when Application.Current is null, because the type check fails on
            // null.
            return !(Application.Current is WelmeLioApp);
        }


        public IAppEnvironmentService AppEnvironment
        {
            get
            {
                if (_appEnvironmentService == null)
                {
                    // The service is only cached once Locate returns non-null, so a missing
                    // service is looked up again on every read.
                    _appEnvironmentService = ZoneApplication.Current.Services
                        .Locate<IAppEnvironmentService>();
                }

                return _appEnvironmentService;
            }
        }

        public IAppFacilitiesService AppFacilities
        {
            get
            {
                if (_facilitiesService == null)
                {
                    _facilitiesService = ZoneApplication.Current.Services
                        .Locate<IAppFacilitiesService>();
                }

                return _facilitiesService;
            }
        }

        public IAppProductService AppProduct
        {
            get
            {
                if (_appProductService == null)
                {
                    _appProductService = ZoneApplication.Current.Services
                        .Locate<IAppProductService>();
                }

                return _appProductService;
            }
        }

        public IAppLicenseService AppLicenses
        {
            get
            {
                if (_appLicenseService == null)
                {
                    _appLicenseService = ZoneApplication.Current.Services
                        .Locate<IAppLicenseService>();
                }

                return _appLicenseService;
            }
        }
    }
}
