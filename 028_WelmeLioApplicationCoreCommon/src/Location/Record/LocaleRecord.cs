using System;
using System.Globalization;
using System.Text;
using System.Xml;
using WelmeLio.ApplicationCore.Common.Location.Helper;
using WelmeLio.Core.WEB.Common;

namespace WelmeLio.ApplicationCore.Common.Location.Record
{
    /// <summary>
    /// A locale - at the moment - is a dictionary of strings that are to be used for the localisation of the system
    /// </summary>
    public class LocaleRecord
    {
        #region Variables
        /// <summary>
        /// Fixed at construction. Clone carries it over, and loading sets it from the Locale
        /// element's Version attribute.
        /// </summary>
        private readonly int _intVersion;
        private Guid _guidID;

        private string _strIssuer;
        private DateTime _dtDateIssued;
        private DateTime? _dtDateExpires;
        private readonly LocalePlaceCollection _licensePlaces;
        #endregion

        #region Constructor

        public LocaleRecord()
            : this(1)
        {
        }

        /// <summary>
        /// Defaults are a new ID, the current local time as issue date, no expiry, and an empty
        /// place collection.
        /// </summary>
        internal LocaleRecord(int intVersion)
        {
            _intVersion = intVersion;
            _guidID = Guid.NewGuid();

            _strIssuer = "WelmeLio Software";
            _dtDateIssued = DateTime.Now;
            _dtDateExpires = null;

            _licensePlaces = new LocalePlaceCollection(this);
        }

        /// <summary>
        /// Deep copy. The places are copied one by one and the issuer is copied without passing
        /// through the setter again.
        /// </summary>
        private LocaleRecord(LocaleRecord lrCopy)
        {
            _intVersion = lrCopy._intVersion;
            _guidID = lrCopy.ID;

            _strIssuer = lrCopy.Issuer;
            _dtDateIssued = lrCopy.DateIssued;
            _dtDateExpires = lrCopy.DateExpires;

            _licensePlaces = new LocalePlaceCollection(this, lrCopy.LocalePlaces);
        }
        #endregion

        #region Properties
        public int Version => _intVersion;

        /// <summary>
        /// Gets or sets a Guid that uniquely identifies this license, any released software with specific license options (for alteration)
        /// can be identified with this value and all others removed.
        /// </summary>
        public Guid ID
        {
            get { return _guidID; }
            set { _guidID = value; }
        }

        /// <summary>
        /// Gets or sets the issuer of the license
        /// </summary>
        public string Issuer
        {
            get { return _strIssuer; }
            internal set
            {
                // Values set here, including those read from XML, are stored after
                // XmlSerialization.CleanXmlString. The signed text uses that stored value.
                _strIssuer = XmlSerialization.CleanXmlString(value);
            }
        }

        /// <summary>
        /// Gets or sets the date this license was issued
        /// </summary>
        public DateTime DateIssued
        {
            get { return _dtDateIssued; }
            set { _dtDateIssued = value; }
        }

        /// <summary>
        /// Gets or sets the date this license expires. If it has no expiry then this value is null
        /// </summary>
        public DateTime? DateExpires
        {
            get { return _dtDateExpires; }
            set { _dtDateExpires = value; }
        }

        /// <summary>
        /// Returns properties of the license that a contained in this license (read only)
        /// </summary>
        public LocalePlaceCollection LocalePlaces => _licensePlaces;
        #endregion


        #region Clone
        public object Clone()
        {
            return new LocaleRecord(this);
        }
        #endregion

        #region Data Validation
        /// <summary>
        /// Used to validate the license options.
        /// </summary>
        /// <returns></returns>
        public bool Validate()
        {
            return true;
        }
        #endregion

        #region XML

        /// <summary>
        /// Writes this object to the xml writer specified. 
        /// </summary>
        /// <param name="xmlWriter"></param>
        public void WriteXML(XmlWriter xmlWriter)
        {
            LocaleHelper.WriteEntry(xmlWriter, "ID", ID.ToString());

            LocaleHelper.WriteEntry(xmlWriter, "Issuer", Issuer);
            // Written as RFC1123 UTC, which keeps whole seconds only. DateTime.Parse in ReadXML
            // turns the GMT text back into local time.
            LocaleHelper.WriteEntry(xmlWriter, "DateIssued", DateIssued.ToUniversalTime().ToString("R", CultureInfo.InvariantCulture));

            // No expiry is written as an empty element. ReadXML then sees no Text node and the
            // value stays null.
            LocaleHelper.WriteEntry(xmlWriter, "DateExpires", DateExpires == null ? string.Empty : DateExpires.Value.ToUniversalTime().ToString("R", CultureInfo.InvariantCulture));

            _licensePlaces.WriteXML(xmlWriter);
        }

        /// <summary>
        /// Reads contents from the xml reader specified. This method only gets created by
        /// the license factory and should not be accessible form the API.
        /// </summary>
        /// <param name="xmlReader"></param>
        /// <param name="signature"></param>
        public void ReadXML(XmlReader xmlReader, out string signature)
        {
            string strToken = string.Empty;
            signature = string.Empty;
            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        // An empty element has no matching EndElement, so its name is not kept as
                        // the token. The Places element is handed to the collection, which reads
                        // through its end element.
                        if (!xmlReader.IsEmptyElement)
                        {
                            strToken = xmlReader.Name;
                            if (strToken == "Places")
                                _licensePlaces.ReadXML(xmlReader);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        strToken = string.Empty;
                        if (xmlReader.Name == "Locale")
                        {
                            return;
                        }
                        break;
                    case XmlNodeType.Text:
                        switch (strToken)
                        {
                            case "ID":
                                // Malformed ID text throws FormatException, which propagates to
                                // the loader.
                                ID = new Guid(xmlReader.Value);
                                break;
                            case "Issuer":
                                Issuer = xmlReader.Value;
                                break;
                            case "DateIssued":
                                DateIssued = DateTime.Parse(xmlReader.Value, CultureInfo.InvariantCulture);
                                break;
                            case "DateExpires":
                                DateExpires = DateTime.Parse(xmlReader.Value, CultureInfo.InvariantCulture);
                                break;
                            case "Signature":
                                // Read here because Storage_SaveTo writes Signature inside the
                                // Locale element, after the record data.
                                signature = xmlReader.Value;
                                break;
                        }
                        break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Builds "id:issuer:issued:[expires:]" followed by "value:[expires:]" for each place. All
        /// whitespace is then removed and the result lower-cased, so an issuer of "Main Office"
        /// contributes "mainoffice". Changes only in case or spacing do not alter the result.
        /// </summary>
        internal string MakeValidationString()
        {
            StringBuilder sb = new StringBuilder();
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"\s"); //We clean up with a regex any white spaces. If the XML is changed user will break the license.

            sb.Append(_guidID);
            sb.Append(":");

            sb.Append(_strIssuer);
            sb.Append(":");

            sb.Append(LocaleHelper.DateStamp(_dtDateIssued));
            sb.Append(":");

            if (_dtDateExpires.HasValue)
            {
                sb.Append(LocaleHelper.DateStamp(_dtDateExpires.Value));
                sb.Append(":");
            }
            
            _licensePlaces.AddValidationString(sb);

            return r.Replace(sb.ToString(), String.Empty).ToLowerInvariant();
        }

    }
}
