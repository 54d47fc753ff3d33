/*
 * Holds the one message-bar item on display and gives item view models the application services
 * they need. ShowNewVersionMessage creates an item and passes it this host. Items reach services
 * through the lazily located properties and close themselves through CloseMessageBar. Assigning
 * CurrentBarItem disposes the item it replaces and clears the cached services. It then announces
 * both CurrentBarItem and HaveMessage, so the view can swap or hide the bar.
 */
using DataStream.WPFGUI.Contract;
using DataStream.WPFGUI.WindowView.Main.Interface;
using DataStream.WPFGUI.WindowView.Main.Notification.Interface;
using DataStream.WPFGUI.WindowView.Main.Notification.MessageBarItems;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.ViewModel;

namespace DataStream.WPFGUI.WindowView.Main.Notification.MessageBar
{
    public class MessageBarHostModel : BaseViewModel, IMessageBarHost
    {
        private IDocumentContainer _documentContainer;
        private IAppEnvironmentService _appEnvironmentService;
        private IAppFacilitiesService _facilitiesService;
        private IAppProductService _appProductService;
        private IAppLicenseService _appLicenseService;
        private IDataStreamResourceService _resourceService;
        private IMessageBarItem _barItemCurrent;
        public MessageBarHostModel(IDocumentContainer documentContainer)
        {
            _documentContainer = documentContainer;
        }
        /// <summary>
        /// Clearing CurrentBarItem first disposes the shown item, before the document container is
        /// released and the base disposal runs.
        /// </summary>
        protected override void DisposeObject()
        {
            CurrentBarItem = null;
            _documentContainer = null;
            base.DisposeObject();
        }

        public IMessageBarItem CurrentBarItem
        {
            get => _barItemCurrent;
            set
            {
                // The static Equals copes with null on either side, and assigning the item already
                // shown does nothing, so that item is neither disposed nor announced again.
                if (!Equals(_barItemCurrent, value))
                {
                    if (_barItemCurrent != null)
                    {
                        _barItemCurrent.Dispose();
                        _barItemCurrent = null;

                        // Cached services are dropped only when a shown item is replaced or
                        // closed; the next read locates them again from
                        // ZoneApplication.Current.Services.
                        _appEnvironmentService = null;
                        _facilitiesService = null;
                        _appProductService = null;
                        _appLicenseService = null;
                        _resourceService = null;
                    }

                    _barItemCurrent = value;
                    RaisePropertyChanged("CurrentBarItem");
                    RaisePropertyChanged("HaveMessage");
                }
            }
        }
        public bool HaveMessage => _barItemCurrent != null;


        /// <summary>
        /// Each service property locates its service on first read and keeps it until the current
        /// item changes.
        /// </summary>
        public IAppEnvironmentService AppEnvironment => _appEnvironmentService ?? (_appEnvironmentService = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>());
        public IAppFacilitiesService AppFacilities => _facilitiesService ?? (_facilitiesService = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>());
        public IAppProductService AppProduct => _appProductService ?? (_appProductService = ZoneApplication.Current.Services.Locate<IAppProductService>());
        public IAppLicenseService AppLicenses => _appLicenseService ?? (_appLicenseService = ZoneApplication.Current.Services.Locate<IAppLicenseService>());
        public IDataStreamResourceService ResourceService
        {
            get
            {
                if (_resourceService == null)
                {
                    _resourceService = ZoneApplication.Current.Services.Locate<IDataStreamResourceService>();
                }
                return _resourceService;
            }
        }

        /// <summary>
        /// Every call builds a fresh item, so a new-version item already on show is disposed and
        /// replaced, and its polling starts over.
        /// </summary>
        public void ShowNewVersionMessage()
        {
            CurrentBarItem = new MessageBarItem_NewVersionModel(this);
        }

        public void CloseMessageBar()
        {
            CurrentBarItem = null;
        }
    }
}
