/*
 * Holds one keyed locale place: a text value and an optional expiry date. The key itself is not
 * stored here; the owning collection passes it in when writing. A place round-trips through a
 * "Place" XML element with "Value" and "Expires" entries, and it adds its value and expiry to the
 * string that the record signs and verifies. The expiry is written as UTC in the invariant "R"
 * format and read back with DateTime.Parse, which turns the GMT-marked text into local time.
 */
using System;
using System.Globalization;
using System.Xml;
using WelmeLio.ApplicationCore.Common.Location.Helper;

namespace WelmeLio.ApplicationCore.Common.Location.Record
{
    public class LocalePlace
    {
        #region Variables

        private string _strValue;
        private DateTime? _dtDateExpires;

        #endregion

        #region Constructors
        internal LocalePlace()
        {
        }

        /// <summary>
        /// Copies the value and expiry field by field, so later changes through the internal
        /// setters on the copy do not affect the source place.
        /// </summary>
        internal LocalePlace(LocalePlace localePlace)
        {
            _strValue = localePlace.Value;
            _dtDateExpires = localePlace.DateExpires;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the value of this option.
        /// </summary>
        public string Value
        {
            get { return _strValue; }
            internal set { _strValue = value; }
        }

        /// <summary>
        /// Gets or sets the date (local time) the content expires. Null means it does not expire.
        /// </summary>
        public DateTime? DateExpires
        {
            get { return _dtDateExpires; }
            internal set { _dtDateExpires = value; }
        }
        #endregion

        public bool IsValid()
        {
            // A null expiry never expires; otherwise the expiry must be strictly later than now,
            // so an expiry equal to DateTime.Now already counts as invalid.
            return _dtDateExpires == null || _dtDateExpires > DateTime.Now;
        }

        internal void WriteXML(XmlWriter xmlWriter, string strKey)
        {
            xmlWriter.WriteStartElement("Place");

            xmlWriter.WriteAttributeString("Key", strKey);

            LocaleHelper.WriteEntry(xmlWriter, "Value", _strValue);

            // A missing expiry is written as an empty string, so the "Expires" entry is always
            // present.
            LocaleHelper.WriteEntry(xmlWriter, "Expires", _dtDateExpires == null ? string.Empty : _dtDateExpires.Value.ToUniversalTime().ToString("R", CultureInfo.InvariantCulture));

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// The reader must be positioned on a "Place" start element. It reads until the matching
        /// "Place" end element, leaving the reader there for the caller's loop.
        /// </summary>
        internal void ReadXML(XmlReader xmlReader)
        {
            string strToken = string.Empty;

            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Remembers the latest element name so the next Text node can be routed to
                        // the field it belongs to.
                        strToken = xmlReader.Name;
                        break;
                    case XmlNodeType.EndElement:
                        strToken = string.Empty;
                        if (xmlReader.Name == "Place")
                        {
                            return; //End of Place reached, so this reader is done
                        }
                        break;
                    // Only non-empty text produces a Text node, so an empty "Expires" entry leaves
                    // the expiry unchanged (null for a new place).
                    case XmlNodeType.Text:
                        switch (strToken)
                        {
                            case "Value":
                                _strValue = xmlReader.Value;
                                break;
                            case "Expires":
                                _dtDateExpires = DateTime.Parse(xmlReader.Value, CultureInfo.InvariantCulture);
                                break;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// A place without an expiry adds "value:", and one with an expiry adds "value:stamp:", so
        /// adding or removing an expiry changes the validation string and breaks an existing
        /// signature.
        /// </summary>
        internal System.Text.StringBuilder AddValidationString(System.Text.StringBuilder sbOutput)
        {
            sbOutput.Append(_strValue);
            sbOutput.Append(":");

            if (_dtDateExpires.HasValue)
            {
                sbOutput.Append(LocaleHelper.DateStamp(_dtDateExpires.Value));
                sbOutput.Append(":");
            }

            return sbOutput;
        }
    }
}
