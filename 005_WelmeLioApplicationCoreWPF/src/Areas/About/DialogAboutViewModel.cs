/*
 * View model for an About dialog with three pages chosen by PageIndex. It builds the title from
 * the token supplier's product name and version, and fills in the about text lazily from a
 * tokenized template. The list of loaded process modules stays empty until the "component" page is
 * first opened. Navigation commands switch pages, and other actions go through the application
 * mediator: opening the log folder, opening translated links and showing the add-license prompt,
 * whose result is then added to the product's licenses.
 */
using WelmeLio.ApplicationCore.Boot.Product.Scripting;
using WelmeLio.ApplicationCore.WPF.Areas.EnterLicense.Messages;
using WelmeLio.ApplicationCore.WPF.Component.ViewModel;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Messages;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace WelmeLio.ApplicationCore.WPF.Areas.About
{
    public class DialogAboutViewModel : BaseWindowViewModel
    {
        /// <summary>
        /// One row of the component list, filled from a loaded module's name and its file version
        /// info.
        /// </summary>
        public class ModuleEntry
        {
            public string ModuleName { get; set; }
            public string FileVersion { get; set; }
            public string CompanyName { get; set; }
        }

        private readonly TokenSupplierProductEnv _tokenSupplier;
        private readonly MachineInformationViewModel _machineInformation;

        private readonly string _strApplicationTitle;

        /// <summary>
        /// Cache for AboutText: null until the first read resolves it.
        /// </summary>
        private string _strAboutText;

        /// <summary>
        /// Stays false until the "component" page is first opened, so LoadedModules yields nothing
        /// and no module scan happens before then.
        /// </summary>
        private bool _bShowModules;

        private int _intPageIndex;

        public DialogAboutViewModel()
        {
            _tokenSupplier = new TokenSupplierProductEnv();
            _machineInformation = new MachineInformationViewModel();

            // For example, product name "Demo" and version "2.1" give the title "Demo 2.1".
            _strApplicationTitle = _tokenSupplier.ProductName + " " + _tokenSupplier.ProductVersion;
        }

        public MachineInformationViewModel MachineInformationModel
        {
            get { return _machineInformation; }
        }

        public string ApplicationTitle
        {
            get { return _strApplicationTitle; }
        }

        public string CompanyName
        {
            get { return _tokenSupplier.CompanyName; }
        }

        public string ProductName
        {
            get { return _tokenSupplier.ProductName; }
        }

        public string AboutText
        {
            get
            {
                // Tokenizes once and then serves the cached value; if the result is null, the work
                // is repeated on every read.
                if (_strAboutText == null)
                {
                    _strAboutText = _tokenSupplier.ProcessTokenizedString(AppProduct.GetAboutText());
                }

                return _strAboutText;
            }
        }

        /// <summary>
        /// Iterator: each enumeration reads the current process's modules again, so a re-bind after
        /// RaisePropertyChanged sees what is loaded at that moment.
        /// </summary>
        public IEnumerable<ModuleEntry> LoadedModules
        {
            get
            {
                ModuleEntry mModule;

                if (_bShowModules)
                {
                    Process fProcess = Process.GetCurrentProcess();

                    foreach (ProcessModule miProcessMod in fProcess.Modules)
                    {
                        // The entry is built inside the try and yielded after it, because C#
                        // forbids yield return in a try block that has a catch clause.
                        try
                        {
                            mModule = new ModuleEntry();

                            mModule.ModuleName = miProcessMod.ModuleName;
                            mModule.FileVersion = miProcessMod.FileVersionInfo.FileVersion;
                            mModule.CompanyName = miProcessMod.FileVersionInfo.CompanyName;
                        }
                        catch (Exception)
                        {
                            // A module whose version info throws is skipped, and enumeration goes
                            // on with the rest.
                            mModule = null;
                        }

                        if (mModule != null)
                        {
                            yield return mModule;
                        }
                    }
                }
            }
        }

        public int PageIndex
        {
            get { return _intPageIndex; }
            // Bound views switch pages through this index: 0 home, 1 detail, 2 component.
            set { SetAndNotify(ref _intPageIndex, value); }
        }

        #region Commands

        private RelayCommand _rcNavigateInternal;

        public RelayCommand CommandNavigateInternal
        {
            // Each command is created on first access and then reused.
            get { return _rcNavigateInternal ?? (_rcNavigateInternal = new RelayCommand(ActionNavigateInternal)); }
        }

        private RelayCommand _rcNavigateExternal;

        public RelayCommand CommandNavigateExternal
        {
            get { return _rcNavigateExternal ?? (_rcNavigateExternal = new RelayCommand(ActionNavigateExternal, CanNavigateExternal)); }
        }

        private RelayCommand _rcAddLicense;

        public RelayCommand CommandAddLicense
        {
            get { return _rcAddLicense ?? (_rcAddLicense = new RelayCommand(ActionAddLicense, CanAddLicense)); }
        }

        #endregion Commands

        #region Actions

        private void ActionNavigateInternal(object objParams)
        {
            // A non-string or unknown parameter matches no case and does nothing.
            string strNavigateTo = objParams as string;

            switch (strNavigateTo)
            {
                case "home":
                    PageIndex = 0;
                    break;

                case "detail":
                    PageIndex = 1;
                    break;

                case "component":
                    // The flag is set only once, and the change is raised so the bound list
                    // enumerates again and now yields modules. Later visits only switch the page.
                    if (! _bShowModules)
                    {
                        _bShowModules = true;

                        RaisePropertyChanged("LoadedModules");
                    }

                    PageIndex = 2;
                    break;

                case "log":
                    // "log" opens the user data folder through the mediator and leaves PageIndex
                    // unchanged.
                    var appEnvironment = ApplicationInstance.Current.Services.Locate<Boot.Interfaces.IAppEnvironmentService>();

                    ApplicationInstance.Current.Mediator.SendOne(this, new MsgOpenFolder(appEnvironment.UserDataPath));

                    break;
            }
        }

        private void ActionNavigateExternal(object objParams)
        {
            string strCodeType = objParams as string;

            // A null or empty translation sends nothing.
            string strLink = AppLicenses.TranslateLinkCode(strCodeType);

            if (!string.IsNullOrEmpty(strLink))
            {
                ApplicationInstance.Current.Mediator.SendOne(this, new MsgOpenLink(strLink));
            }
        }

        private bool CanNavigateExternal(object obj)
        {
            return AppLicenses.PrimaryLicense != null;
        }

        private void ActionAddLicense(object objParams)
        {
            var miLicence = new MsgShowAddLicense();

            // License is read right after SendOne, so this expects the handler to fill it during
            // the call. If it stays null, nothing is added.
            ApplicationInstance.Current.Mediator.SendOne(this, miLicence);

            if (miLicence.License != null)
            {
                _tokenSupplier.ProductService.Licenses.AddLicense(miLicence.License);
            }
        }

        private bool CanAddLicense(object obj)
        {
            // These guards let ActionAddLicense dereference ProductService.Licenses without a null
            // check.
            if (_tokenSupplier.ProductService == null) return false;

            if (_tokenSupplier.ProductService.Licenses == null) return false;

            return true;
        }


        #endregion
    }
}
