/*
 * Base for product descriptions: subclasses must supply the startup mode, product code, required
 * license roles and about text. Portable use, alternate product codes and proxy settings default
 * to off, none and empty. A null or empty roles string leaves licensing off in the license
 * service.
 */
#region using statements

using WelmeLio.Core.WEB.ProxyManager.Model;
using WelmeLio.ApplicationCore.Boot.Interfaces;

#endregion

namespace WelmeLio.ApplicationCore.Boot.Services
{
    /// <summary>
    /// Base class for providing product properties to the application.
    /// </summary>
    /// <seealso cref="WelmeLio.ApplicationCore.Boot.Interfaces.IAppProductService"/>
    public abstract class AppProductService : IAppProductService
    {
        #region Properties

        public virtual bool AllowPortable
        {
            get
            {
                return false;
            }
        }

        /// <inheritdoc/>
        public abstract StartupType StartupMode { get; }

        /// <inheritdoc/>
        public abstract string ProductCode { get; }

        /// <inheritdoc/>
        public abstract string LicenseRolesRequired { get; }

        /// <inheritdoc/>
        public virtual string[] AlternativeProductCodes
        {
            // Null means no alternate codes; the license service skips null when building its set.
            get
            {
                return null;
            }
        }
        #endregion

        #region Constructors and finalizer

        protected AppProductService()
        {
        }

        #endregion

        /// <inheritdoc/>
        public abstract string GetAboutText();

        /// <inheritdoc/>
        public virtual ProxyConfig LoadProxySettings()
        {
            // Returns the shared empty configuration unless overridden.
            return ProxyConfig.Empty;
        }
    }
}
