/*
 * A product token supplier whose company name, product name and version come from the environment
 * service located at construction, alongside the license data gathered by the base constructor.
 */
#region using statements

using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.ZoneManager;

#endregion

namespace WelmeLio.ApplicationCore.Boot.Product.Scripting
{
    /// <summary>
    /// Provides token resolution for boot library based tokens.
    /// </summary>
    /// <seealso cref="WelmeLio.ApplicationCore.Boot.Product.Scripting.TokenSupplierProduct" />
    public class TokenSupplierProductEnv : TokenSupplierProduct
    {
        #region Fields

        private readonly IAppEnvironmentService _environmentService;

        #endregion

        #region Constructors and finalizer

        public TokenSupplierProductEnv()
        {
            // The base constructor has already run by this point, so the license service lookup
            // happens before the environment service lookup.
            _environmentService = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();
        }

        #endregion

        public IAppEnvironmentService EnvironmentService
        {
            get
            {
                return _environmentService;
            }
        }

        public override string CompanyName
        {
            get
            {
                // Each name getter forwards to the service on every read instead of keeping a copy
                // taken at construction.
                return _environmentService.CompanyName;
            }
        }

        public override string ProductName
        {
            get
            {
                return _environmentService.ProductName;
            }
        }

        public string ProductVersion
        {
            get
            {
                return _environmentService.ProductVersion;
            }
        }
    }
}
