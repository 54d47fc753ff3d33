/*
 * Holds one place entry: a value with an optional expiry date. The entry writes itself to XML,
 * reads itself back and adds its part to the signed validation string. The key is not stored here;
 * the owning collection passes it in when writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using WelmeLio.ApplicationCore.Boot.Product.Location.Helper;

namespace WelmeLio.ApplicationCore.Boot.Product.Location.Record
{
    public class LocalePlace
    {
        private string _strValue;
        private DateTime? _dtDateExpires;

        internal LocalePlace()
        {
        }

        /// <summary>
        /// Copies both fields, so records cloned through the collection's copying constructor share
        /// no entries.
        /// </summary>
        internal LocalePlace(LocalePlace localePlace)
        {
            _strValue = localePlace.Value;
            _dtDateExpires = localePlace.DateExpires;
        }

        public string Value
        {
            get
            {
                return _strValue;
            }
            internal set
            {
                _strValue = value;
            }
        }

        public DateTime? DateExpires
        {
            get
            {
                return _dtDateExpires;
            }
            internal set
            {
                _dtDateExpires = value;
            }
        }

        /// <summary>
        /// With no expiry the place is always valid. Otherwise the expiry must be later than the
        /// local current time, with no conversion between time kinds.
        /// </summary>
        public bool IsValid()
        {
            DateTime? dtExpires = _dtDateExpires;
            if (!dtExpires.HasValue)
            {
                return true;
            }
            DateTime now = DateTime.Now;
            if (!dtExpires.HasValue)
            {
                return false;
            }
            return dtExpires.GetValueOrDefault() > now;
        }

        internal void WriteXML(XmlWriter xmlWriter, string strKey)
        {
            xmlWriter.WriteStartElement("Place");
            xmlWriter.WriteAttributeString("Key", strKey);
            
            LocaleHelper.WriteEntry(xmlWriter, "Value", _strValue);
            // The "R" format keeps whole seconds only, and DateStamp also drops sub-seconds, so
            // the lost fraction does not change the validation string. An absent expiry is written
            // as an empty element.
            LocaleHelper.WriteEntry(xmlWriter, "Expires", _dtDateExpires.HasValue ? _dtDateExpires.Value.ToUniversalTime().ToString("R", System.Globalization.CultureInfo.InvariantCulture) : string.Empty);

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Reads until the closing Place tag. An empty Value or Expires element has no text node,
        /// so that field keeps its prior value. Malformed Expires text makes DateTime.Parse throw
        /// FormatException to the caller.
        /// </summary>
        internal void ReadXML(XmlReader xmlReader)
        {
            string strCurrentName = string.Empty;

            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:

                        strCurrentName = xmlReader.Name;
                        break;
                    case XmlNodeType.EndElement:
                        strCurrentName = string.Empty;

                        if (xmlReader.Name == "Place")
                        {
                            return;
                        }
                        break;
                    case XmlNodeType.Text:

                        switch (strCurrentName)
                        {

                            case "Value": _strValue = xmlReader.Value; break;

                            case "Expires": _dtDateExpires = DateTime.Parse(xmlReader.Value, System.Globalization.CultureInfo.InvariantCulture); break;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Appends "value:" and, when there is an expiry, "seconds:"; the value "en" expiring at
        /// stamp 100 adds "en:100:". A null value adds only the colon.
        /// </summary>
        internal StringBuilder AddValidationString(StringBuilder sbOutput)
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
