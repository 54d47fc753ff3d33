/*
 * Supplies product and license values for resolving tokens in text. The constructor looks up the
 * license service and keeps its primary license. The URL and expiry properties read from that
 * license and fall back to fixed values when there is none, while subclasses supply the company
 * and product names. ProcessTokenizedString hands this instance to a token processor, so tokens
 * are resolved against the members exposed here.
 */
#region using statements

using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Product.Extensions;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Text.Serialisation.Scripting;
using WelmeLio.Core.Text.Serialisation.Scripting.Resolver;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using System;

#endregion

namespace WelmeLio.ApplicationCore.Boot.Product.Scripting
{
    /// <summary>
    /// Provides token resolution for boot library based tokens.
    /// </summary>
    public abstract class TokenSupplierProduct
    {
        #region Fields

        private readonly License _licSource;
        private readonly IAppLicenseService _productService;

        #endregion

        #region Constructors and finalizer

        protected TokenSupplierProduct()
        {
            _productService = ZoneApplication.Current.Services.Locate<IAppLicenseService>();
                
            // Reading PrimaryLicense runs the license service's one-time load if it has not
            // happened yet; the license is kept for this object's lifetime and may be null.
            _licSource = _productService.PrimaryLicense;
        }

        #endregion

        public License License
        {
            get
            {
                return _licSource;
            }
        }

        public IAppLicenseService ProductService
        {
            get
            {
                return _productService;
            }
        }

        public abstract string CompanyName { get; }

        public abstract string ProductName { get; }

        public string CompanyURL
        {
            get
            {
                // Only the host part of the license domain is returned; without a license a fixed
                // fallback address is used instead.
                return null != _licSource ? _licSource.Domain.Host : "https://www.northwind.example";
            }
        }

        public string ProductURL
        {
            get
            {
                return null != _licSource ? _licSource.ProductURL : string.Empty;
            }
        }

        public string FeedbackURL
        {
            get
            {
                return null != _licSource ? _licSource.MakeSiteLink("Contact") : string.Empty;
            }
        }

        public string DaysToExpire
        {
            get
            {
                if (null != _licSource)
                {
                    if (_licSource.DateExpires.HasValue)
                    {
                        // Days left with two decimals, measured against local time: an expiry 36
                        // hours ahead gives "1.50" and a past expiry gives a negative value, while
                        // no license or no expiry date gives "-".
                        return string.Format("{0:0.00}", (_licSource.DateExpires.Value - DateTime.Now).TotalDays);
                    }
                }
                return "-";
            }
        }

        /// <summary>
        /// Unlike the URL properties, these link helpers call the license without a null check, so
        /// a primary license must exist.
        /// </summary>
        public string MakeProductLink(string strProductCode, string strLocationCode)
        {
            return _licSource.MakeProductLink(strProductCode, strLocationCode);
        }

        public string MakeSiteLink(string strLocationCode)
        {
            return _licSource.MakeSiteLink( strLocationCode);
        }

        /// <summary>
        /// Processes a tokenized string against the current data.
        /// </summary>
        /// <param name="strSource">The string source.</param>
        /// <returns></returns>
        public string ProcessTokenizedString(string strSource)
        {
            // The resolver is built over this instance, and "#Missing#" is passed as the text for
            // tokens that cannot be resolved.
            TokenProcessor tktScript = new TokenProcessor(new TokenResolverObject(this));

            return tktScript.ResolveStringTokens(strSource, "#Missing#");
        }
    }
}
