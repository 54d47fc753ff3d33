/*
 * Holds a locale's data: version, ID, issuer, issue and expiry dates, and the place collection. It
 * reads and writes its own XML entries, while its caller writes the surrounding Locale element. It
 * also builds the normalized string that is signed and verified. Clone goes through a private
 * copying constructor that duplicates every place as well, so a copy can be changed freely.
 */
using System;
using System.Text;
using System.Xml;
using WelmeLio.ApplicationCore.Boot.Product.Location.Helper;
using WelmeLio.Core.Text.Format.XML;

namespace WelmeLio.ApplicationCore.Boot.Product.Location.Record
{
    public class LocaleRecord
    {
        private readonly int _intVersion;

        private Guid _guidID;

        private string _strIssuer;

        private DateTime _dtDateIssued;

        private DateTime? _dtDateExpires;

        private readonly LocalePlaceCollection _licensePlaces;

        public LocaleRecord() : this(LocaleHelper.CURRENT_VERSION)
    {
        }

    /// <summary>
    /// A new record gets a fresh ID, the current local time as issue date, no expiry and a fixed
    /// issuer text. Reading XML overwrites these fields wherever the file has entries.
    /// </summary>
    internal LocaleRecord(int intVersion)
    {
            _intVersion = intVersion;

            _guidID = Guid.NewGuid();
            _strIssuer = "Sample Vendor Ltd";
            _dtDateIssued = DateTime.Now;
            _dtDateExpires = null;

            _licensePlaces = new LocalePlaceCollection(this);
        }

        /// <summary>
        /// Copies the read-only version, which can be set only in a constructor, and copies the
        /// places deeply.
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

        public int Version
        {
            get
            {
                return _intVersion;
            }
        }

        public Guid ID
        {
            get
            {
                return _guidID;
            }
            set
            {
                _guidID = value;
            }
        }

        public string Issuer
        {
            get
            {
                return _strIssuer;
            }
            // The value goes through CleanXmlString before it is stored.
            internal set
            {
                _strIssuer = XmlSerialization.CleanXmlString(value);
            }
        }

        public DateTime DateIssued
        {
            get
            {
                return _dtDateIssued;
            }
            set
            {
                _dtDateIssued = value;
            }
        }

        public DateTime? DateExpires
        {
            get
            {
                return _dtDateExpires;
            }
            set
            {
                _dtDateExpires = value;
            }
        }

        public LocalePlaceCollection LocalePlaces
        {
            get
            {
                return _licensePlaces;
            }
        }

        /// <summary>
        /// The return type is object, so callers cast the result back to LocaleRecord.
        /// </summary>
        public object Clone()
        {
            return new LocaleRecord(this);
        }

        public bool Validate()
        {
            return true;
        }

        public void WriteXML(XmlWriter xmlWriter)
        {
            LocaleHelper.WriteEntry(xmlWriter, "ID", ID.ToString());
            LocaleHelper.WriteEntry(xmlWriter, "Issuer", Issuer);

            
            // Dates are written as UTC in "R" format with whole-second precision, which matches
            // the second-level stamps used in MakeValidationString.
            LocaleHelper.WriteEntry(xmlWriter, "DateIssued", DateIssued.ToUniversalTime().ToString("R", System.Globalization.CultureInfo.InvariantCulture));
            LocaleHelper.WriteEntry(xmlWriter, "DateExpires", DateExpires.HasValue ? DateExpires.Value.ToUniversalTime().ToString("R", System.Globalization.CultureInfo.InvariantCulture) : string.Empty);

            _licensePlaces.WriteXML(xmlWriter);
        }

        /// <summary>
        /// Reads entries until the closing Locale tag, so the reader must already be inside that
        /// element. Text goes to the field named by the last non-empty element. The Signature entry
        /// sits in the same element and comes back through the out parameter, empty when absent.
        /// </summary>
        public void ReadXML(XmlReader xmlReader, out string signature)
        {
            string strCurrentName = string.Empty;
            signature = string.Empty;

            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:

                        // An empty element has no end tag node. An empty Places element passed to
                        // the collection would make its reader run past the closing Locale tag, so
                        // empty elements are skipped here.
                        if (!xmlReader.IsEmptyElement)
                        {
                            strCurrentName = xmlReader.Name;

                            if (strCurrentName == "Places")
                            {
                                // The collection consumes everything up to the closing Places tag,
                                // and this loop resumes after it.
                                _licensePlaces.ReadXML(xmlReader);
                            }
                        }

                        break;

                    case XmlNodeType.EndElement:
                        strCurrentName = string.Empty;

                        if (xmlReader.Name == "Locale")
                        {
                            return;
                        }
                        break;
                    case XmlNodeType.Text:

                        switch (strCurrentName)
                        {
                            // new Guid and DateTime.Parse throw on malformed text, and the
                            // exception passes up to the Locale loader.
                            case "ID": ID = new Guid(xmlReader.Value); break;
                            case "Issuer": Issuer = xmlReader.Value; break;
                            case "DateIssued": DateIssued = DateTime.Parse(xmlReader.Value, System.Globalization.CultureInfo.InvariantCulture); break;
                            case "DateExpires": DateExpires = DateTime.Parse(xmlReader.Value, System.Globalization.CultureInfo.InvariantCulture); break;
                            case "Signature": signature = xmlReader.Value; break;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Joins the ID, issuer, issue stamp, optional expiry stamp and each place with colons,
        /// then removes all whitespace and lowercases the result. For ID g, issuer "My Co", issue
        /// stamp 5, no expiry and one place "en", the result is "g:myco:5:en:". Because of the
        /// normalization, changing only the spacing or case of a text field does not change the
        /// signature.
        /// </summary>
        internal string MakeValidationString()
        {
            System.Text.StringBuilder sbOutput = new System.Text.StringBuilder();
            System.Text.RegularExpressions.Regex rxWhiteSpaceRemover = new System.Text.RegularExpressions.Regex("\\s");

            sbOutput.Append(_guidID);
            sbOutput.Append(":");
            sbOutput.Append(_strIssuer);
            sbOutput.Append(":");
            sbOutput.Append(LocaleHelper.DateStamp(_dtDateIssued));
            sbOutput.Append(":");
            if (_dtDateExpires.HasValue)
            {
                sbOutput.Append(LocaleHelper.DateStamp(_dtDateExpires.Value));
                sbOutput.Append(":");
            }

            _licensePlaces.AddValidationString(sbOutput);

            return rxWhiteSpaceRemover.Replace(sbOutput.ToString(), string.Empty).ToLowerInvariant();
        }
    }
}
