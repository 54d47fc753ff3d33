/*
 * A product token supplier for a given product description: the product name comes from the
 * supplied product info, while the company name is a fixed string.
 */
#region using statements

using WelmeLio.Internal.Descriptor.Interface;

#endregion

namespace WelmeLio.ApplicationCore.Boot.Product.Scripting
{
    /// <summary>
    /// Provides token resolution for boot library based tokens.
    /// </summary>
    /// <seealso cref="WelmeLio.ApplicationCore.Boot.Product.Scripting.TokenSupplierProduct" />
    internal class TokenSupplierProductInfo : TokenSupplierProduct
    {
        #region Fields

        private readonly IProductInfo _piCurrent;

        #endregion

        #region Constructors and finalizer

        public TokenSupplierProductInfo(IProductInfo piCurrent)
        {
            _piCurrent = piCurrent;
        }

        #endregion

        public override string CompanyName
        {
            get
            {
                return "Northwind Labs";
            }
        }

        public override string ProductName
        {
            get
            {
                // Read on each access, so the product info passed to the constructor must not be
                // null.
                return _piCurrent.Name;
            }
        }
    }
}
