/*
 * Hosts the main window's message bar. It exposes one current item, plus service accessors that a
 * bar item can use. Assigning CurrentBarItem drives everything: the old item is disposed, the new
 * one is stored, and change notices go out for both CurrentBarItem and HaveMessage.
 * CloseMessageBar and disposal of the host are simply assignments of null, so the last item is
 * disposed the same way. Each service accessor looks the service up in the current application
 * zone on its first read.
 */
using System;
using DataTools.WPFGUI.Contract;
using DataTools.WPFGUI.WindowView.Main.Notification.Interface;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.ViewModel;

namespace DataTools.WPFGUI.WindowView.Main.Notification.MessageBar
{
    /// <summary>
    /// Holds at most one message bar item at a time and gives it lazily located application
    /// services; the host owns and disposes the item it holds.
    /// </summary>
    public class MessageBarHostModel : BaseViewModel, IMessageBarHost
    {
        private IAppEnvironmentService _appEnvironmentService;
        private IAppFacilitiesService _facilitiesService;
        private IAppProductService _appProductService;
        private IAppLicenseService _appLicenseService;
        private IDataToolsResourceService _resourceService;
        private IDisposable _barItemCurrent;

        protected override void DisposeObject()
        {
            CurrentBarItem = null;
            base.DisposeObject();
        }

        public IDisposable CurrentBarItem
        {
            get => _barItemCurrent;
            set
            {
                // Assigning the item that is already current is ignored, so a current item is
                // never disposed while it stays in place.
                if (!Equals(_barItemCurrent, value))
                {
                    // The previous item is disposed before the field changes, so nothing can reach
                    // it through the host afterwards.
                    _barItemCurrent?.Dispose();
                    _barItemCurrent = value;
                    RaisePropertyChanged(nameof(CurrentBarItem));
                    RaisePropertyChanged(nameof(HaveMessage));
                }
            }
        }

        public bool HaveMessage => _barItemCurrent != null;

        /// <summary>
        /// After the first lookup each accessor returns its cached field, so later reads do not
        /// search the zone again.
        /// </summary>
        public IAppEnvironmentService AppEnvironment => _appEnvironmentService ?? (_appEnvironmentService = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>());
        public IAppFacilitiesService AppFacilities => _facilitiesService ?? (_facilitiesService = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>());
        public IAppProductService AppProduct => _appProductService ?? (_appProductService = ZoneApplication.Current.Services.Locate<IAppProductService>());
        public IAppLicenseService AppLicenses => _appLicenseService ?? (_appLicenseService = ZoneApplication.Current.Services.Locate<IAppLicenseService>());
        public IDataToolsResourceService ResourceService => _resourceService ?? (_resourceService = ZoneApplication.Current.Services.Locate<IDataToolsResourceService>());

        public void CloseMessageBar()
        {
            CurrentBarItem = null;
        }
    }
}
