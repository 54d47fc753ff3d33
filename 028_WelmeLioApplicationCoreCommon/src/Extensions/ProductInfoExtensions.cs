/*
 * Builds a license record from a ProductInfo by copying its code, name and path, setting quantity
 * to one, and marking the record free or shipping according to IsFree. The two overloads differ
 * only in whether a domain string is passed to LicenseHelper.CreateRecord.
 */
using System;
using WelmeLio.Internal.Descriptor;
using WelmeLio.ApplicationCore.Common.Licensing.Interface;
using WelmeLio.ApplicationCore.Common.Licensing.Helper;

namespace WelmeLio.ApplicationCore.Common.Extensions
{
    public static class ProductInfoExtensions
    {

        ///<summary>
        /// Turns a product info into a license record
        ///</summary>
        public static ILicenseRecord InfoToShippingLicense(this ProductInfo piCurrent)
        {
            // The record comes from LicenseHelper; its fields are filled in only after creation.
            ILicenseRecord lrNew = LicenseHelper.CreateRecord();
            lrNew.ProductCode = piCurrent.Code;
            lrNew.ProductName = piCurrent.Name;
            lrNew.Quantity = 1;
            lrNew.ProductPath = piCurrent.ProductPath;
            // Exactly one of MakeFree or MakeShipping runs, chosen by IsFree.
            if (piCurrent.IsFree)
            {
                lrNew.MakeFree(45);
            }
            else
            {
                lrNew.MakeShipping();
            }
            return lrNew;
        }

        ///<summary>
        /// Turns a product info into a license record
        ///</summary>
        public static ILicenseRecord InfoToShippingLicense(this ProductInfo piCurrent, String strDomain)
        {
            // The steps after this match the other overload.
            ILicenseRecord lrNew = LicenseHelper.CreateRecord(strDomain);
            lrNew.ProductCode = piCurrent.Code;
            lrNew.ProductName = piCurrent.Name;
            lrNew.Quantity = 1;
            lrNew.ProductPath = piCurrent.ProductPath;
            if (piCurrent.IsFree)
            {
                lrNew.MakeFree(45);
            }
            else
            {
                lrNew.MakeShipping();
            }
            return lrNew;
        }

    }
}
