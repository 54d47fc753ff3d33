/*
 * Backs the license-fetch dialog with text taken from a TokenSupplierProductEnv created in the
 * constructor and with three relay commands created on first use. Every command acts by sending a
 * message through ZoneApplication.Current.Mediator: to open a link, to open the user data folder,
 * or to show the add-license dialog. A license returned by that dialog is added to
 * AppLicenses.Licenses. External links are enabled only while a primary license exists, and adding
 * a license only while the license list exists.
 */
using WelmeLio.ApplicationCore.Boot.Product.Scripting;
using WelmeLio.ApplicationCore.WPF.Areas.EnterLicense.Messages;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Messages;

namespace WelmeLio.ApplicationCore.WPF.Areas.LicenseFetch.ViewModel {
    /// <summary>ViewModel for License Fetch dialog.</summary>
    public class DialogLicenseFetchViewModel : BaseWindowViewModel {
        readonly TokenSupplierProductEnv _tokenSupplier;
        readonly string _strApplicationTitle;
        RelayCommand _rcNavigateInternal;
        RelayCommand _rcNavigateExternal;
        RelayCommand _rcAddLicense;

        public DialogLicenseFetchViewModel() {
            _tokenSupplier = new TokenSupplierProductEnv();
            // Built once, for example as "Name 1.2" from name "Name" and version "1.2", so later
            // changes to the supplier are not reflected in the title.
            _strApplicationTitle = _tokenSupplier.ProductName + " " + _tokenSupplier.ProductVersion;
        }

        #region Properties
        public string ApplicationTitle {
            get {
                return _strApplicationTitle;
            }
        }

        public string CompanyName {
            get {
                return _tokenSupplier.CompanyName;
            }
        }

        public string ProductName {
            get {
                return _tokenSupplier.ProductName;
            }
        }
        #endregion

        #region Bindable command properties
        public RelayCommand CommandNavigateInternal {
            get {
                // Created on first read and then reused, so every binding shares one command
                // instance.
                return _rcNavigateInternal ?? (_rcNavigateInternal = new RelayCommand(ActionNavigateInternal));
            }
        }

        public RelayCommand CommandNavigateExternal {
            get {
                return _rcNavigateExternal ?? (_rcNavigateExternal = new RelayCommand(ActionNavigateExternal, CanNavigateExternal));
            }
        }

        public RelayCommand CommandAddLicense {
            get {
                return _rcAddLicense ?? (_rcAddLicense = new RelayCommand(ActionAddLicense, CanAddLicense));
            }
        }
        #endregion

        private void ActionNavigateInternal(object objParams) {
            // A parameter that is not a string, or is not "company" or "log", does nothing.
            if (objParams is string param) {
                switch (param) {
                    case "company":
                        ZoneApplication.Current.Mediator.SendOne(this, new MsgOpenLink(_tokenSupplier.CompanyURL));
                        break;
                    case "log":
                        // The environment service is looked up on each "log" call, and its
                        // UserDataPath is the folder that gets opened.
                        var appEnv = ((WelmeLio.Core.Architecture.ZoneManager.ZoneApplication.Current.Services.Locate<WelmeLio.ApplicationCore.Boot.Interfaces.IAppEnvironmentService>()));
                        ZoneApplication.Current.Mediator.SendOne(this, new MsgOpenFolder(appEnv.UserDataPath));
                        break;
                    default:
                        break;
                }
            }
        }

        private void ActionNavigateExternal(object objParams) {
            // A non-string parameter becomes null; a null or empty translation sends no message.
            var urlLink = AppLicenses.TranslateLinkCode(objParams as string);
            if (!string.IsNullOrEmpty(urlLink)) {
                ZoneApplication.Current.Mediator.SendOne(this, new MsgOpenLink(urlLink));
            }
        }

        private bool CanNavigateExternal(object obj) {
            return (AppLicenses.PrimaryLicense != null);
        }

        private void ActionAddLicense(object objParams) {
            MsgShowAddLicense msgToken = new MsgShowAddLicense();
            // License is read right after SendOne returns, so this relies on the handler filling
            // the message while SendOne runs.
            ZoneApplication.Current.Mediator.SendOne(this, msgToken);
            // If user entered a license, we can store it.
            if (msgToken.License != null) {
                AppLicenses.Licenses.AddLicense(msgToken.License);
            }
        }

        private bool CanAddLicense(object obj) {
            // Keeps the command disabled while no license list exists, since AddLicense is called
            // on that list.
            if (AppLicenses.Licenses == null) return false;
            return true;
        }
    }
}
