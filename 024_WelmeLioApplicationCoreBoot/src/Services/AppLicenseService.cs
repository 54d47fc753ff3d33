/*
 * Tracks the application's licenses and the roles they grant, loading everything lazily on first
 * access through CheckLicenses. Licensing is only set up when the product service names required
 * roles; otherwise the role, token and license collections stay null and the queries treat the
 * application as unrestricted, with HasAnyLicense true and ApplicationMode Full. After each load
 * or change, OnLicensesChanged picks the primary license, recomputes available roles and, once the
 * application is initialised, broadcasts MsgLicenseChanged. CheckLicensesDirect handles invalid
 * licenses by fetching an execution token from the online service.
 */
#region using statements

using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Messages;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;
using WelmeLio.ApplicationCore.Boot.Product.Exceptions;
using WelmeLio.ApplicationCore.Boot.Product.Extensions;
using WelmeLio.Internal.Descriptor.API.Model.OnlineV1;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

#endregion

namespace WelmeLio.ApplicationCore.Boot.Services
{
    /// <summary>
    /// Main handling for checking the application licensing.
    /// </summary>
    /// <seealso cref="WelmeLio.ApplicationCore.Boot.Interfaces.IAppLicenseService"/>
    public class AppLicenseService : IAppLicenseService, IScopeApplication
    {
        #region Fields

        /// <summary>
        /// Set before the load begins, so the nested CheckLicenses call reached through
        /// OnLicensesChanged and HasAnyLicense returns at once, and a load that throws is not
        /// retried.
        /// </summary>
        private bool _bLicensesLoaded;
        /// <summary>
        /// Stays false during the first load so that load sends no change message; StartApplication
        /// sends one explicitly instead.
        /// </summary>
        private bool _bAppLoaded;
        private string _strLicensePath;
        private string _strTokenPath;
        private string _strProductCode;

        private AppRoleCollection _rolesRequired;
        private AppRoleCollectionLicense _rolesAvailable;
        private ExecutionTokenCollection _executionTokens;

        private LicenseCollection _lcLicenses;
        private License _licensePrimary;

        /// <summary>
        /// Product codes accepted besides the main one, compared without regard to case.
        /// </summary>
        private readonly HashSet<string> _setAlternateProductCodes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        #endregion

        #region Constructors and finalizer

        /// <summary>
        /// Initializes a new instance of the <see cref="AppLicenseService"/> class.
        /// </summary>
        public AppLicenseService()
        {
        }

        #endregion

        #region IScopeApplication implementation

        /// <inheritdoc/>
        void IScopeApplication.InitialiseApplication()
        {
            this.CheckLicenses();
            _bAppLoaded = true;
        }

        /// <inheritdoc/>
        void IScopeApplication.StartApplication()
        {
            ZoneApplication.Current.Mediator.SendAll(this, new MsgLicenseChanged());
        }

        /// <inheritdoc/>
        void IScopeApplication.CloseApplication(Exception expError)
        {
            /// detach any created monitoring events 

            if (null != _lcLicenses)
            {
                // After closing, the loaded flag stays set, so Licenses and ExecutionTokens return
                // null instead of triggering a reload.
                _lcLicenses.CollectionChanged -= this.Licenses_CollectionChanged;
                _lcLicenses = null;
            }

            if (null != _executionTokens)
            {
                _executionTokens.CollectionChanged -= this.ExecutionTokens_CollectionChanged;
                _executionTokens = null;
            }
        }

        #endregion

        #region IAppLicenseService implementation

        /// <inheritdoc/>
        public string ProductCode
        {
            get
            {
                this.CheckLicenses();
                return _strProductCode;
            }
        }

        /// <inheritdoc/>
        public LicenseCollection Licenses
        {
            get
            {
                this.CheckLicenses();
                return _lcLicenses;
            }
        }

        /// <inheritdoc/>
        public License PrimaryLicense
        {
            get
            {
                this.CheckLicenses();
                return _licensePrimary;
            }
        }

        /// <inheritdoc/>
        public License TransportLicense
        {
            get
            {
                this.CheckLicenses();

                License lcsSource = _licensePrimary;

                if (null == lcsSource)
                {
                    // Without a primary license this falls back to the first signed license; the
                    // result is null when licensing is not set up or no license is signed.
                    lcsSource = _lcLicenses?.FirstOrDefault(lic => lic.IsSigned());
                }

                return lcsSource;
            }
        }

        /// <inheritdoc/>
        public ExecutionTokenCollection ExecutionTokens
        {
            get
            {
                // Does not call CheckLicenses, so this is null until some other member has
                // triggered the load.
                return _executionTokens;
            }
        }

        /// <inheritdoc/>
        public ApplicationMode ApplicationMode
        {
            get
            {
                this.CheckLicenses();

                // Required roles being null means licensing is off, which counts as full mode.
                return null != _rolesRequired ? _rolesAvailable.ApplicationMode : ApplicationMode.Full;
            }
        }

        /// <inheritdoc/>
        public bool HasAnyLicense()
        {
            this.CheckLicenses();

            // With no required roles this is true; otherwise at least one required role must be
            // granted.
            return null == _rolesRequired || _rolesAvailable.HasAny(_rolesRequired);
        }

        /// <inheritdoc/>
        public bool IsFullFunctionality()
        {
            this.CheckLicenses();

            // Returns false when no roles are required, unlike HasAnyLicense, which returns true
            // in that case.
            return null != _rolesRequired && _rolesAvailable.IsFullFunctionality();
        }

        /// <inheritdoc/>
        public bool HasRoleSingle(string strRole)
        {
            this.CheckLicenses();

            // False when licensing is not set up, because the null-conditional result is compared
            // with true.
            return _rolesAvailable?.HasSingle(strRole) == true;
        }

        /// <inheritdoc/>
        public bool HasRoleAny(string strRoles)
        {
            this.CheckLicenses();

            return _rolesAvailable?.HasAny(strRoles) == true;
        }

        /// <inheritdoc/>
        public bool HasRoleAll(string strRoles)
        {
            this.CheckLicenses();

            return _rolesAvailable?.HasAll(strRoles) == true;
        }

        /// <inheritdoc/>
        public bool LicenseCheckNeeded()
        {
            // True only when a license collection exists and reports invalid licenses.
            return Licenses?.HaveInvalidLicenses() == true;
        }

        /// <inheritdoc/>
        public bool CheckLicensesDirect()
        {
            // Every path either returns true or throws: nothing is done when no license is
            // invalid; otherwise the online check must succeed, yield an execution token the token
            // collection accepts, and leave no invalid licenses behind.
            if (Licenses?.HaveInvalidLicenses() != true)
            {
                return true;
            }


            LicenseCheckResponse lcrsCall = ZoneApplication.Current.Services.Locate<IAppOnlineService>().CheckLicense();
            // The status must equal this exact literal; any other value, or a null response, is
            // reported as a failed remote call.
            if (lcrsCall?.StatusCode == "SUCESS")
            {
                if (!string.IsNullOrWhiteSpace(lcrsCall.ExecutionToken))
                {
                    // AddCertificate returning null is treated as rejection of the token.
                    if (null == this.ExecutionTokens.AddCertificate(lcrsCall.ExecutionToken))
                    {
                        throw new TokenException("An invalid token was returned.");
                    }
                }
                else
                {
                    throw new TokenException("No token was returned.");
                }
            }
            else
            {
                throw new TokenException("The remote call failed (please check your Internet connection and try again).");
            }

            // Re-checked after adding the token; licenses that are still invalid mean failure.
            if (Licenses?.HaveInvalidLicenses() == true)
            {
                throw new TokenException("License validation failed.");
            }

            return true;
        }

        /// <inheritdoc/>
        public bool ShouldAllowProductCode(string productCode)
        {
            // Matches the main product code or any alternate code, both without regard to case;
            // reading ProductCode triggers the license load.
            if (string.Equals(productCode, this.ProductCode, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return _setAlternateProductCodes.Contains(productCode);
        }

        /// <inheritdoc/>
        public string TranslateLinkCode(string strCode)
        {
            string strURL = string.Empty;

            License lcsSource = this.PrimaryLicense;

            if (null != lcsSource)
            {
                // Codes are matched case-sensitively; an unknown code, or no primary license,
                // yields an empty string. For example, "home" gives the license domain's absolute
                // URI.
                switch (strCode)
                {
                    case "home":
                        strURL = lcsSource.Domain.AbsoluteUri;
                        break;

                    case "product":
                        strURL = lcsSource.ProductURL;
                        break;

                    case "download":
                        strURL = lcsSource.DownloadURL;
                        break;

                    case "feedback":
                        strURL = lcsSource.MakeSiteLink("Contact");
                        break;

                    case "information":
                        strURL = lcsSource.MakeProductLink("Information");
                        break;

                    case "extensions":
                        strURL = lcsSource.MakeProductLink("DownloadExtra");
                        break;
                }
            }
            
            return strURL;
        }

        #endregion

        #region Helper methods

        internal string LicensePath
        {
            get
            {
                if (null == _strLicensePath)
                {
                    // Built once as AppDataPath plus a "License" folder; CreateDirectory also
                    // succeeds when the folder already exists, so the path is ready to use.
                    _strLicensePath = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>().AppDataPath + Path.DirectorySeparatorChar + "License";

                    Directory.CreateDirectory(_strLicensePath);
                }

                return _strLicensePath;
            }
        }

        internal string TokenPath
        {
            get
            {
                if (null == _strTokenPath)
                {
                    // Same pattern as LicensePath, but under the per-user data path with a "Token"
                    // folder.
                    _strTokenPath = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>().UserDataPath + Path.DirectorySeparatorChar + "Token";

                    Directory.CreateDirectory(_strTokenPath);
                }

                return _strTokenPath;
            }
        }

        internal void LoadLicenses()
        {
            // Requires licensing to be set up; only a load that reports more than zero entries
            // triggers the refresh.
            if (_lcLicenses.Load(_executionTokens) > 0)
            {
                this.OnLicensesChanged();
            }
        }

        protected internal virtual void OnLicensesChanged()
        {
            // Order matters: the primary license and available roles are updated before
            // HasAnyLicense reads them, and invalid licenses are purged only when a required role
            // is granted.
            if (null != _lcLicenses)
            {
                _licensePrimary = _lcLicenses.FindBestLicense(_rolesRequired);
                _rolesAvailable.SetFromLicenses(_lcLicenses);

                if (this.HasAnyLicense())
                {
                    _lcLicenses.PurgeInvalid();
                }
            }

            // Suppressed during the initial load, before InitialiseApplication marks the
            // application loaded.
            if (_bAppLoaded)
            {
                ZoneApplication.Current.Mediator.SendAll(this, new MsgLicenseChanged());
            }
        }

        private void CheckLicenses()
        {
            if (!_bLicensesLoaded)
            {
                _bLicensesLoaded = true;

                IAppProductService msrService = ZoneApplication.Current.Services.Locate<IAppProductService>();
                _strProductCode = msrService.ProductCode;

                if (null != msrService.AlternativeProductCodes)
                {
                    _setAlternateProductCodes.UnionWith(msrService.AlternativeProductCodes);
                }

                if (!string.IsNullOrEmpty(msrService.LicenseRolesRequired))
                {
                    // Required roles with no product code is a configuration error and stops the
                    // load.
                    if (string.IsNullOrEmpty(_strProductCode))
                    {
                        throw new ApplicationException("A license is required but the application has no product code.");
                    }

                    _rolesRequired = new AppRoleCollection(msrService.LicenseRolesRequired);
                    _rolesAvailable = new AppRoleCollectionLicense();

                    _executionTokens = new ExecutionTokenCollection(this);
                    _lcLicenses = new LicenseCollection(this);

                    // The initial load runs before the handlers are attached, so any change events
                    // it raises reach no handler here; OnLicensesChanged then computes the state
                    // once.
                    _lcLicenses.Load(_executionTokens);

                    _lcLicenses.CollectionChanged += this.Licenses_CollectionChanged;
                    _executionTokens.CollectionChanged += this.ExecutionTokens_CollectionChanged;

                    this.OnLicensesChanged();
                }
            }
        }

        private void Licenses_CollectionChanged(IObservableCollectionIndexed<License> sender, CollectionChangeEventIndexedEventArgs<License> args)
        {
            // Both handlers refresh only the available roles; the primary license is recomputed
            // only through OnLicensesChanged.
            _rolesAvailable.SetFromLicenses(_lcLicenses);
        }

        private void ExecutionTokens_CollectionChanged(IObservableCollectionIndexed<ExecutionToken> sender, CollectionChangeEventIndexedEventArgs<ExecutionToken> args)
        {
            _rolesAvailable.SetFromLicenses(_lcLicenses);
        }

        #endregion
    }
}
