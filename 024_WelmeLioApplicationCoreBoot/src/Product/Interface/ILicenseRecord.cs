using System;
using System.Xml;

namespace WelmeLio.ApplicationCore.Boot.Product.Interface
{
    /// <summary>
    /// Interface implemented by an license record
    /// </summary>
    public interface ILicenseRecord : ICloneable
    {
        /// <summary>
        /// Gets the version of the license structure.
        /// </summary>
        /// <value>The version.</value>
        int Version { get; }
        /// <summary>
        /// Gets or sets the ID of the license.  This is what lets
        /// a publisher keep track of his licenses.
        /// </summary>
        /// <value>The ID.</value>
        Guid ID { get; set; }
        /// <summary>
        /// Gets or sets the computer ID.  This is the computer ID that the license
        /// was issued for.
        /// </summary>
        /// <value>The computer ID.</value>
        string ComputerID { get; set; }
        /// <summary>
        /// Gets the name of the issuer.
        /// </summary>
        /// <value>The issuer.</value>
        string Issuer { get; }
        /// <summary>
        /// Gets or sets the name of the licensee.
        /// </summary>
        /// <value>The licensee.</value>
        string Licensee { get; set; }
        /// <summary>
        /// Gets or sets the email address of the licensee.
        /// </summary>
        /// <value>The email.</value>
        string Email { get; set; }
        /// <summary>
        /// Gets or sets the name of the product.
        /// </summary>
        /// <value>The name of the product.</value>
        string ProductName { get; set; }
        /// <summary>
        /// Gets or sets the code of the product.
        /// </summary>
        /// <value>The code of the product.</value>
        string ProductCode { get; set; }
        /// <summary>
        /// Gets or sets the quantity.
        /// </summary>
        /// <value>The quantity.</value>
        int Quantity { get; set; }
        /// <summary>
        /// Gets or sets the date issued.
        /// </summary>
        /// <value>The date issued.</value>
        DateTime DateIssued { get; set; }
        /// <summary>
        /// Gets or sets the date expires.
        /// </summary>
        /// <value>The date expires.</value>
        DateTime? DateExpires { get; set; }
        /// <summary>
        /// Gets the license options.
        /// </summary>
        /// <value>The license options.</value>
        ILicenseOptionCollection LicenseOptions { get; }
        /// <summary>
        /// Gets the domain to activate upon
        /// </summary>
        /// <value>The domain.</value>
        Uri Domain { get; }
        /// <summary>
        /// Gets the API root.
        /// </summary>
        /// <value>The API root.</value>
        string APIRoot { get; }
        /// <summary>
        /// The file path
        /// </summary>
        string ProductPath { get; set; }
        /// <summary>
        /// Validates the license.
        /// </summary>
        bool Validate();
        /// <summary>
        /// Converts this license to a shipping license - server.
        /// </summary>
        void MakeShipping();
        /// <summary>
        /// Converts this license to a free license. 
        /// </summary>
        /// <param name="intDays">The int days.</param>
        void MakeFree(int intDays);
        /// <summary>
        /// Converts this license to an evaluation.
        /// </summary>
        /// <param name="strMachineID">The machine ID.</param>
        void MakeEvaluation(string strMachineID, int intDays);
    }
    /// <summary>
    /// Additional interface used for license records.
    /// </summary>
    internal interface ILicenseRecordInt
    {
        /// <summary>
        /// Writes the XML.
        /// </summary>
        /// <param name="xmlWriter">The XML writer.</param>
        void WriteXML(XmlWriter xmlWriter);
        /// <summary>
        /// Reads the XML document with the license record and fills
        /// in this instances fields.
        /// </summary>
        /// <param name="xmlReader">The XML reader.</param>
        /// <returns>The payload if the record had one</returns>
        /// <exception cref="InvalidOperationException">This exception is thrown
        /// whenever the XML is not in the expected structure or has invalid data
        /// in it.</exception>
        string ReadXML(XmlReader xmlReader);
        /// <summary>
        /// Makes the validation string.  You use this to generate a signature.
        /// </summary>
        /// <returns>The validation string.</returns>
        string MakeValidationString();
    }
}
