/*
 * Holds the list of items shown in the message bar and exposes commands to close one item or all
 * of them. New information items arrive through the application mediator: the constructor
 * registers for MsgShowBarMessage, and the handler wraps each message text in an item.
 * HaveMessages is computed from the collection count and has no stored field, so every method that
 * changes the collection raises its change notification by hand. Application services are located
 * lazily and cached on first use.
 */
namespace WelmeLio.ApplicationCore.WPF.Control.MessageBar
{
    using WelmeLio.ApplicationCore.Boot.Interfaces;
    using WelmeLio.ApplicationCore.WPF.Commands;
    using WelmeLio.ApplicationCore.WPF.Control.MessageBar.Interface;
    using WelmeLio.ApplicationCore.WPF.Control.MessageBar.Model;
    using WelmeLio.ApplicationCore.WPF.Control.MessageBar.MessageBarItems;
    using WelmeLio.ApplicationCore.WPF.Messages;
    using WelmeLio.Core.MVVM.EntityRelationship.Implimentation;
    using WelmeLio.Core.MVVM.EntityRelationship.Service;
    using WelmeLio.Core.MVVM.Extensions;
    using WelmeLio.Core.MVVM.Helper;
    using WelmeLio.Core.MVVM.Messages;
    using WelmeLio.Core.Architecture.EntityRelationship;
    using System;

    public class MessageBarHostModel : BaseViewModel, IMessageBarHost
    {
        private readonly MessageBarItemCollection _messageCollection;
        private IAppEnvironmentService _appEnvironmentService;
        private IAppFacilitiesService _facilitiesService;
        private IAppProductService _appProductService;
        private IAppLicenseService _appLicenseService;
        private RelayCommand _cmdMessageBarCloseAll;
        private RelayCommand _cmdMessageBarClose;

        public MessageBarHostModel()
        {
            // The host passes itself to the collection, and the collection sets itself as each
            // added item's Owner. That link is how an item reaches this host through its
            // MessageBar property.
            _messageCollection = new MessageBarItemCollection(this);
            

            // Registration starts at construction, so any MsgShowBarMessage sent after this object
            // exists adds an information item.
            ApplicationInstance.Current.Mediator.Register<MsgShowBarMessage>(this, Handler_ShowMessage);
        }

        protected override void DisposeObject()
        {
            // Clearing goes through the collection's OnListClearing override, which disposes each
            // item before the list empties.
            _messageCollection.Clear();
            base.DisposeObject();
        }

        public MessageBarItemCollection Messages
        {
            get { return _messageCollection; }
        }

        public bool HaveMessages
        {
            get { return _messageCollection.Count > 0; }
        }

        public IAppEnvironmentService AppEnvironment
        {
            // Uses the same lazy pattern as the three properties below. If Locate returns null,
            // nothing is cached and the next access asks again.
            get { return _appEnvironmentService ?? (_appEnvironmentService = ApplicationInstance.Current.Services.Locate<IAppEnvironmentService>()); }
        }

        public IAppFacilitiesService AppFacilities
        {
            get { return _facilitiesService ?? (_facilitiesService = ApplicationInstance.Current.Services.Locate<IAppFacilitiesService>()); }
        }

        public IAppProductService AppProduct
        {
            get { return _appProductService ?? (_appProductService = ApplicationInstance.Current.Services.Locate<IAppProductService>()); }
        }

        public IAppLicenseService AppLicenses
        {
            get { return _appLicenseService ?? (_appLicenseService = ApplicationInstance.Current.Services.Locate<IAppLicenseService>()); }
        }

        #region Commands

        public System.Windows.Input.ICommand CommandMessageBarCloseAll
        {
            get { return _cmdMessageBarCloseAll ?? (_cmdMessageBarCloseAll = new RelayCommand(ActionMessageBarCloseAll, CanMessageBarCloseAll)); }
        }

        private void ActionMessageBarCloseAll(object objParam)
        {
            _messageCollection.Clear();
            // Needed because HaveMessages has no setter to raise notification. Without it,
            // bindings on HaveMessages keep showing the old state.
            RaisePropertyChanged("HaveMessages");
        }

        private bool CanMessageBarCloseAll(object objParam)
        {
            // Because CanExecute tracks HaveMessages, the command is disabled whenever the bar is
            // empty.
            return this.HaveMessages;
        }

        public System.Windows.Input.ICommand CommandMessageBarClose
        {
            get { return _cmdMessageBarClose ?? (_cmdMessageBarClose = new RelayCommand(ActionMessageBarClose, CanMessageBarClose)); }
        }

        private void ActionMessageBarClose(object objParam)
        {
            // Resolves the command parameter to a MessageBarItemModel, with null as the fallback.
            // Any other parameter makes the close a no-op.
            var item = objParam.GetParameter<MessageBarItemModel>(null);
            
            if(item != null)
            {
                // Removal triggers the collection's OnItemRemoving override, which disposes the
                // item, so a closed item must not be reused.
                _messageCollection.Remove(item);
                RaisePropertyChanged("HaveMessages");
            }
        }

        private bool CanMessageBarClose(object objParam)
        {
            return objParam.GetParameter<MessageBarItemModel>(null) != null;
        }

        #endregion Commands

        public void ShowNewVersionMessage(Action closeWindows)
        {
            // The closeWindows callback is handed to the new version item unchanged. No
            // notification is raised here beyond HaveMessages.
            _messageCollection.Add(new MessageBarItem_NewVersionModel(closeWindows));
            RaisePropertyChanged("HaveMessages");
        }

        public void CloseMessageBar()
        {
            _messageCollection.Clear();
            RaisePropertyChanged("HaveMessages");
        }

        #region Handlers

        private bool Handler_ShowMessage(object sender, MsgShowBarMessage showBarMessage)
        {
            // Each message becomes a separate item, so sending the same text twice shows it twice.
            _messageCollection.Add(new MessageBarItem_InformationModel(showBarMessage.Message));
            RaisePropertyChanged("HaveMessages");

            return true;
        }

        #endregion Handlers
    }
}
