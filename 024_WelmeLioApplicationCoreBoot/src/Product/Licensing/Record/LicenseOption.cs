/*
 * Holds one licensed role with a display name and an optional expiry, with XML read and write and
 * a validation segment appended when the owning collection flattens its options into a string;
 * IsValid decides whether the option counts as active.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Helper;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Interface;

namespace WelmeLio.ApplicationCore.Boot.Product.Licensing.Record
{
    public class LicenseOption : ILicenseOption
    {
        #region Fields

        private string _strRole;
        private string _strName;
        private DateTime? _dtDateExpires;

        #endregion

        #region Constructors and Destructors

        internal LicenseOption()
        {
        }

        internal LicenseOption(string strRole)
        {
            _strRole = strRole;
        }

        /// <summary>
        /// Copies role, name and expiry from any ILicenseOption, giving the collection its own
        /// entries when it is built as a copy.
        /// </summary>
        internal LicenseOption(ILicenseOption licenseOption)
        {
            _strRole = licenseOption.Role;
            _strName = licenseOption.Name;
            _dtDateExpires = licenseOption.DateExpires;
        }

        #endregion

        #region Public Properties

        public string Role
        {
            get { return _strRole; }
        }

        public string Name
        {
            get { return _strName; }
            internal set { _strName = value; }
        }

        public DateTime? DateExpires
        {
            get { return _dtDateExpires; }
            internal set { _dtDateExpires = value; }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// An option with no expiry never expires; otherwise it is valid only while the expiry is
        /// strictly later than the local current time.
        /// </summary>
        public bool IsValid()
        {
            return _dtDateExpires == null || _dtDateExpires > DateTime.Now;
        }

        #endregion

        #region Methods

        internal void WriteXML(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("Option");

            LicenseHelper.WriteEntry(xmlWriter, "Role", _strRole);
            LicenseHelper.WriteEntry(xmlWriter, "Name", _strName);
            // The expiry is converted to UTC and written in the RFC 1123 "R" pattern, which keeps
            // whole seconds only, so sub-second parts are lost on a round trip; no expiry becomes
            // an empty string.
            LicenseHelper.WriteEntry(xmlWriter, "DateExpires", _dtDateExpires != null ? _dtDateExpires.Value.ToUniversalTime().ToString("R", CultureInfo.InvariantCulture) : string.Empty);

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Reads from the Option start element through its end tag, setting whichever field the
        /// last element name names; an empty DateExpires produces no text node, so the expiry stays
        /// null.
        /// </summary>
        internal void ReadXML(XmlReader xmlReader)
        {
            String strElementStatus = String.Empty;

            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        strElementStatus = xmlReader.Name;
                        break;
                    case XmlNodeType.EndElement:
                        strElementStatus = String.Empty;

                        if (xmlReader.Name == "Option")
                            return;
                        break;
                    case XmlNodeType.Text:
                        switch (strElementStatus)
                        {
                            case "Role":
                                _strRole = xmlReader.Value;
                                break;
                            case "Name":
                                _strName = xmlReader.Value;
                                break;
                            case "DateExpires":
                                _dtDateExpires = DateTime.Parse(xmlReader.Value, CultureInfo.InvariantCulture);
                                break;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Appends "role:name:" plus "stamp:" when an expiry exists, and returns the same builder
        /// for chaining.
        /// </summary>
        internal StringBuilder AddValidationString(StringBuilder sbOutput)
        {
            sbOutput.Append(_strRole);
            sbOutput.Append(":");
            sbOutput.Append(_strName);
            sbOutput.Append(":");
            if (_dtDateExpires != null)
            {
                sbOutput.Append(LicenseHelper.DateStamp(_dtDateExpires.Value));
                sbOutput.Append(":");
            }

            return sbOutput;
        }

        #endregion
    }
}
