/*
 * Carries the fields of an execution token (ID, computer ID, issue date and optional expiry) and
 * its license collection. WriteXML writes those fields and the Licenses element into an element
 * the caller has opened; ReadXML reads them back up to the closing ExecutionToken tag and returns
 * any Signature text separately. MakeValidationString flattens the same data into one lowercase,
 * whitespace-free string, and Clone gives a copy whose license entries are separate objects.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Helper;
using WelmeLio.Core.Text.Format.XML;

namespace WelmeLio.ApplicationCore.Boot.Product.Licensing.Record
{
    public class ExecutionTokenRecord
    {
        #region Fields

        private readonly int _intVersion;
        private Guid _guidID;
        private string _strComputerID;
        private DateTimeOffset _dtDateIssued;
        private DateTimeOffset? _dtDateExpires;
        private readonly ExecutionTokenLicenseCollection _validationLicenses;

        #endregion

        #region Constructors & Destructors

        /// <summary>
        /// Version is fixed here; neither XML method writes or reads it, and it is not part of the
        /// validation string.
        /// </summary>
        public ExecutionTokenRecord(int intVersion)
        {
            _intVersion = intVersion;

            _strComputerID = String.Empty;

            _validationLicenses = new ExecutionTokenLicenseCollection(this);
        }

        /// <summary>
        /// Copies every field; the license collection is rebuilt from the source's entries so the
        /// clone can change its licenses without affecting the original.
        /// </summary>
        private ExecutionTokenRecord(ExecutionTokenRecord lrCopy)
        {
            _intVersion = lrCopy._intVersion;
            _guidID = lrCopy._guidID;
            _strComputerID = lrCopy._strComputerID;
            _dtDateIssued = lrCopy._dtDateIssued;
            _dtDateExpires = lrCopy._dtDateExpires;

            _validationLicenses = new ExecutionTokenLicenseCollection(this, lrCopy.ValidationLicenses);
        }

        #endregion

        #region Public Properties

        public int Version
        {
            get { return _intVersion; }
        }

        public Guid ID
        {
            get { return _guidID; }
            set { _guidID = value; }
        }

        public string ComputerID
        {
            get { return _strComputerID; }
            // The setter passes the value through CleanXmlString, but ReadXML assigns the field
            // directly, so values read from XML do not go through it.
            set { _strComputerID = XmlSerialization.CleanXmlString(value); }
        }

        public DateTimeOffset DateIssued
        {
            get { return _dtDateIssued; }
            set { _dtDateIssued = value; }
        }

        public DateTimeOffset? DateExpires
        {
            get { return _dtDateExpires; }
            set { _dtDateExpires = value; }
        }

        public ExecutionTokenLicenseCollection ValidationLicenses
        {
            get { return _validationLicenses; }
        }

        #endregion

        #region Public Methods and Operators

        public object Clone()
        {
            return new ExecutionTokenRecord(this); 
        }

        /// <summary>
        /// Dates use the round-trip "o" format that ReadXML parses back with RoundtripKind; a
        /// missing expiry is written as an empty string.
        /// </summary>
        public void WriteXML(XmlWriter xmlWriter)
        {
            LicenseHelper.WriteEntry(xmlWriter, "ID", _guidID.ToString());
            LicenseHelper.WriteEntry(xmlWriter, "ComputerID", _strComputerID);
            LicenseHelper.WriteEntry(xmlWriter, "DateIssued", _dtDateIssued.ToString("o"));
            LicenseHelper.WriteEntry(xmlWriter, "DateExpires", _dtDateExpires == null ? String.Empty : _dtDateExpires.Value.ToString("o"));

            _validationLicenses.WriteXML(xmlWriter);
        }

        /// <summary>
        /// Reads until the ExecutionToken end tag, so the reader should be inside that element.
        /// Empty elements never become the current field and a field with no text keeps its value,
        /// so an expiry written empty leaves DateExpires null on a new record. The signature is
        /// only passed out, empty if absent.
        /// </summary>
        public void ReadXML(XmlReader xmlReader, out string signature)
        {
            String strElementStatus = String.Empty;
            signature = String.Empty;

            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (!xmlReader.IsEmptyElement)
                        {
                            strElementStatus = xmlReader.Name;
                            
                            if (strElementStatus == "Licenses")
                            {
                                // The collection reads through the closing Licenses tag itself, so
                                // this loop resumes after it.
                                _validationLicenses.ReadXML(xmlReader);
                            }
                        }
                        break;
                    case XmlNodeType.EndElement:
                        strElementStatus = String.Empty;

                        if (xmlReader.Name == "ExecutionToken")
                            return;
                        break;
                    case XmlNodeType.Text:
                        switch (strElementStatus)
                        {
                            case "ID":
                                _guidID = new Guid(xmlReader.Value);
                                break;
                            case "ComputerID":
                                _strComputerID = xmlReader.Value;
                                break;
                            case "DateIssued":
                                _dtDateIssued = DateTimeOffset.Parse(xmlReader.Value, null, System.Globalization.DateTimeStyles.RoundtripKind);
                                break;
                            case "DateExpires":
                                _dtDateExpires = DateTimeOffset.Parse(xmlReader.Value, null, DateTimeStyles.RoundtripKind);
                                break;
                            case "Signature":
                                signature = xmlReader.Value;
                                break;
                        }
                        break;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Produces "id:computer:issued:[expires:]" followed by each license's "id:status:", then
        /// strips all whitespace and lowercases. The expiry segment is left out when there is none.
        /// Because of the stripping, computer IDs "PC 1" and "pc1" yield the same string.
        /// </summary>
        internal String MakeValidationString()
        {
            StringBuilder sbOutput = new StringBuilder();
            Regex stripSpaces = new Regex(@"\s");

            sbOutput.Append(_guidID);
            sbOutput.Append(":");
            sbOutput.Append(_strComputerID);
            sbOutput.Append(":");
            sbOutput.Append(LicenseHelper.DateStamp(_dtDateIssued));
            sbOutput.Append(":");
            if (_dtDateExpires != null)
            {
                sbOutput.Append(LicenseHelper.DateStamp(_dtDateExpires.Value));
                sbOutput.Append(":");
            }

            _validationLicenses.AddValidationString(sbOutput);

            return stripSpaces.Replace(sbOutput.ToString(), String.Empty).ToLowerInvariant();
        }

        #endregion
    }
}
