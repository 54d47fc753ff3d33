/*
 * Declares a cloneable license record holding identity, licensee, product and date fields plus an
 * options collection, with methods to validate it or turn it into a shipping, free or evaluation
 * license. A separate internal interface carries XML writing and reading and the validation
 * string.
 */
using System;
using System.Xml;

namespace WelmeLio.ApplicationCore.Common.Product.Interface
{
    public interface ILicenseRecord : ICloneable
    {
        int Version
        {
            get;
        }

        Guid ID
        {
            get;
            set;
        }

        string ComputerID
        {
            get;
            set;
        }

        string Issuer
        {
            get;
        }

        string Licensee
        {
            get;
            set;
        }

        string Email
        {
            get;
            set;
        }

        string ProductName
        {
            get;
            set;
        }

        string ProductCode
        {
            get;
            set;
        }

        int Quantity
        {
            get;
            set;
        }

        DateTime DateIssued
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, unlike DateIssued, so a record may have no expiry.
        /// </summary>
        DateTime? DateExpires
        {
            get;
            set;
        }

        ILicenseOptionCollection LicenseOptions
        {
            get;
        }

        Uri Domain
        {
            get;
        }

        string APIRoot
        {
            get;
        }

        string ProductPath
        {
            get;
            set;
        }

        bool Validate();
        void MakeShipping();
        void MakeFree(int intDays);
        /// <summary>
        /// Unlike MakeFree, this also takes a machine identifier along with the day count.
        /// </summary>
        void MakeEvaluation(string strMachineID, int intDays);
    }// interface

    /// <summary>
    /// Being internal, these members are reachable only inside this assembly.
    /// </summary>
    internal interface ILicenseRecordInt
    {
        void WriteXML(XmlWriter xmlWriter);
        string ReadXML(XmlReader xmlReader);
        string MakeValidationString();
    }
}// namespace
