/*
 * View model for the license-issue dialog. It exposes product and company details from a
 * TokenSupplierProductEnv, machine information, and a page index the view uses to switch pages.
 * The navigation commands either change PageIndex or send mediator messages that open a link or a
 * folder. The add-license command asks the mediator for a license, stores it in AppLicenses, and
 * once any license exists sends MsgCloseView(true), which DialogLicenseIssue handles by closing
 * itself.
 */
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Product.Scripting;
using WelmeLio.ApplicationCore.WPF.Areas.EnterLicense.Messages;
using WelmeLio.ApplicationCore.WPF.Component.ViewModel;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Messages;

namespace WelmeLio.ApplicationCore.WPF.Areas.LicenseIssue
{
    public class DialogLicenseIssueViewModel : BaseWindowViewModel
    {
        #region Data Member(s)

        /// <summary>
        /// Source of the product name, version, company name and company URL; created once per view
        /// model.
        /// </summary>
        private readonly TokenSupplierProductEnv _tokenSupplier;
        private readonly MachineInformationViewModel _machineInformation;
        private readonly string _strApplicationTitle;
        private int _intPageIndex;

        private RelayCommand _rcNavigateInternal;
        private RelayCommand _rcNavigateExternal;
        private RelayCommand _rcAddLicense;

        #endregion

        #region Constructor

        public DialogLicenseIssueViewModel()
        {
            _tokenSupplier = new TokenSupplierProductEnv();
            _machineInformation = new MachineInformationViewModel();

            // Built once at construction; a ProductName of "Editor" and a ProductVersion of "2.1"
            // give "Editor 2.1".
            _strApplicationTitle = $"{_tokenSupplier.ProductName} {_tokenSupplier.ProductVersion}";
        }

        #endregion

        #region Properties

        public MachineInformationViewModel MachineInformationModel => _machineInformation;

        public string ApplicationTitle => _strApplicationTitle;
        public string CompanyName => _tokenSupplier.CompanyName;
        public string ProductName => _tokenSupplier.ProductName;

        public int PageIndex
        {
            get => _intPageIndex;
            set => SetAndNotify(ref _intPageIndex, value);
        }

        #endregion

        #region Commands Properties

        /// <summary>
        /// Each command is created on first read and then reused.
        /// </summary>
        public RelayCommand CommandNavigateInternal => _rcNavigateInternal ?? (_rcNavigateInternal = new RelayCommand(ActionNavigateInternal));
        public RelayCommand CommandNavigateExternal => _rcNavigateExternal ?? (_rcNavigateExternal = new RelayCommand(ActionNavigateExternal, CanNavigateExternal));
        public RelayCommand CommandAddLicense => _rcAddLicense ?? (_rcAddLicense = new RelayCommand(ActionAddLicense, CanAddLicense));

        #endregion

        #region Commands Methods

        private void ActionNavigateInternal(object objParams)
        {
            // Non-string parameters are ignored, and codes outside the four cases below fall
            // through the switch with no effect.
            if (!(objParams is string strCode))
                return;

            switch (strCode)
            {
                case "home":
                    {
                        // "home" selects page 0 and "detail" selects page 1.
                        PageIndex = 0;
                    }
                    break;
                case "detail":
                    {
                        PageIndex = 1;
                    }
                    break;
                case "company":
                    {
                        ApplicationInstance.Current.Mediator.SendOne(this, new MsgOpenLink(_tokenSupplier.CompanyURL));
                    }
                    break;
                case "log":
                    {
                        // The environment service is looked up at click time to find the user data
                        // folder that is opened.
                        IAppEnvironmentService appEnvironment = ApplicationInstance.Current.Services.Locate<IAppEnvironmentService>();
                        ApplicationInstance.Current.Mediator.SendOne(this, new MsgOpenFolder(appEnvironment.UserDataPath));
                    }
                    break;
            }
        }

        private void ActionNavigateExternal(object objParams)
        {
            string strCode = objParams as string;

            // A non-string parameter is passed on as null. A link is opened only when the
            // translation returns a non-empty string.
            string strLink = AppLicenses.TranslateLinkCode(strCode);

            if (!string.IsNullOrEmpty(strLink))
            {
                ApplicationInstance.Current.Mediator.SendOne(this, new MsgOpenLink(strLink));
            }
        }

        private bool CanNavigateExternal(object obj)
        {
            // Enabled only while a primary license exists.
            return AppLicenses.PrimaryLicense != null;
        }

        private void ActionAddLicense(object objParams)
        {
            MsgShowAddLicense showAddLicense = new MsgShowAddLicense();
            // The handler fills License on this same message object, which is read right after
            // SendOne returns; null means no license was supplied.
            ApplicationInstance.Current.Mediator.SendOne(this, showAddLicense);

            if (showAddLicense.License != null)
            {
                AppLicenses.Licenses.AddLicense(showAddLicense.License);

                // The close request is sent only if a license exists after the add; otherwise the
                // dialog stays open.
                if (AppLicenses.HasAnyLicense())
                {
                    ApplicationInstance.Current.Mediator.SendOne(this, new MsgCloseView(true));
                }
            }
        }

        private bool CanAddLicense(object obj)
        {
            // Disabled while the license store is not loaded.
            if (AppLicenses.Licenses == null)
                return false;

            return true;
        }

        #endregion
    }
}
