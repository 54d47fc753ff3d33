/*
 * Contracts for a cloneable license record holding licensee, product, quantity, dates, options and
 * service endpoints, with validation and helpers that set the record up as shipping, free or
 * evaluation.
 */
using System;
using System.Xml;

namespace WelmeLio.ApplicationCore.Common.Licensing.Interface
{
    public interface ILicenseRecord : ICloneable
    {
        Int32 Version {get;}
        Guid ID { get; set; }
        String ComputerID { get; set; }
        string Issuer { get; }
        String Licensee { get; set; }
        String Owner { get; set; }
        String ProductName { get; set; }
        String ProductCode { get; set; }
        Int32 Quantity { get; set; }
        DateTime DateIssued { get; set; }
        DateTime? DateExpires { get; set; }
        ILicenseOptionCollection LicenseOptions { get; }

        Uri Domain { get; }
        string APIRoot { get; }

        string ProductPath { get; set; }

        Boolean Validate();

        void MakeShipping();
        /// <summary>
        /// The number of days may be null.
        /// </summary>
        void MakeFree(Int32? intDays);
        void MakeEvaluation(String strMachineID, Int32 intDays);
    }

    /// <summary>
    /// Internal contract for XML reading and writing of a record; ReadXML hands back the stored
    /// signature separately through its out parameter.
    /// </summary>
    internal interface ILicenseRecordInt
    {
        void WriteXML(XmlWriter xmlWriter);
        void ReadXML(XmlReader xmlReader, out String signature);
        String MakeValidationString();
    }
}
