using WelmeLio.ApplicationCore.Boot.Product.Licensing.Helper;
using WelmeLio.Product.Descriptor;

namespace WelmeLio.ApplicationCore.Boot.Product.Extensions
{
    /// <summary>
    /// Extension methods for <see cref="ProductInfo"/>
    /// </summary>
    public static class ProductInfoExtensions
    {
        /// <summary>
        /// Create a shipping license from a <see cref="ProductInfo"/>
        /// </summary>
        /// <param name="piCurrent">The info to convert</param>
        /// <returns>ILicenseRecord</returns>
        public static Licensing.Interface.ILicenseRecord InfoToShippingLicense(
            this ProductInfo piCurrent)
        {
            // The record starts from the helper's defaults; only product identity, path and a
            // single seat are copied from the description before conversion.
            var irNew = LicenseHelper.CreateRecord();
            irNew.ProductCode = piCurrent.Code;
            irNew.ProductName = piCurrent.Name;
            irNew.Quantity = 1;
            irNew.ProductPath = piCurrent.ProductPath;
            // MakeShipping runs last so it sees the product fields already set.
            irNew.MakeShipping();
            return irNew;
        }
        /// <summary>
        /// Create a shipping license from a <see cref="ProductInfo"/>
        /// </summary>
        /// <param name="piCurrent">The info to convert</param>
        /// <returns>ILicenseRecord</returns>
        public static Licensing.Interface.ILicenseRecord InfoToShippingLicense(
            this ProductInfo piCurrent, string strDomain)
        {
            // Same as the overload without a domain, except the record is created for the given
            // activation domain.
            var irNew = LicenseHelper.CreateRecord(strDomain);
            irNew.ProductCode = piCurrent.Code;
            irNew.ProductName = piCurrent.Name;
            irNew.Quantity = 1;
            irNew.ProductPath = piCurrent.ProductPath;
            irNew.MakeShipping();
            return irNew;
        }
    }
}
