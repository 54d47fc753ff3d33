/*
 * Maps place keys to entries using invariant-culture, ignore-case key comparison. It adds,
 * replaces, removes and looks up entries for its record. It writes the entries inside a Places
 * element and reads them back. It also feeds each entry into the record's validation string in
 * enumeration order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using WelmeLio.ApplicationCore.Boot.Product.Location.Helper;

namespace WelmeLio.ApplicationCore.Boot.Product.Location.Record
{
    public class LocalePlaceCollection : IEnumerable<KeyValuePair<string, LocalePlace>>
    {
        private readonly LocaleRecord _lrOwner;
        /// <summary>
        /// With this comparer, "Home" and "HOME" address the same entry.
        /// </summary>
        private readonly Dictionary<string, LocalePlace> _lstLicensePlaces = new Dictionary<string, LocalePlace>(StringComparer.InvariantCultureIgnoreCase);

        internal LocalePlaceCollection(LocaleRecord lrOwner)
        {
            _lrOwner = lrOwner;
        }

        /// <summary>
        /// Each entry is duplicated through the LocalePlace copy constructor, so the new collection
        /// shares no entry objects with the source.
        /// </summary>
        internal LocalePlaceCollection(LocaleRecord eccOwner, IEnumerable<KeyValuePair<string, LocalePlace>> localePlacesCopy)
        {
            _lrOwner = eccOwner;

            foreach (KeyValuePair<string, LocalePlace> kvpLocalePlace in localePlacesCopy)
            {
                _lstLicensePlaces.Add(kvpLocalePlace.Key, new LocalePlace(kvpLocalePlace.Value));
            }
        }

        public int Count
        {
            get
            {
                return _lstLicensePlaces.Count;
            }
        }

        /// <summary>
        /// A missing key returns null instead of throwing, but a null key still throws
        /// ArgumentNullException from TryGetValue.
        /// </summary>
        public LocalePlace this[string strKey]
        {
            get
            {
                LocalePlace lrItem;
                if (_lstLicensePlaces.TryGetValue(strKey, out lrItem))
                {
                    return lrItem;
                }
                return null;
            }
        }

        public IEnumerator<KeyValuePair<string, LocalePlace>> GetEnumerator()
        {
            return _lstLicensePlaces.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _lstLicensePlaces.GetEnumerator();
        }

        public LocalePlace Add(string strKey, string strValue)
        {
            return Add(strKey, strValue, null);
        }

        /// <summary>
        /// A null or empty key adds nothing and returns null. An existing key keeps its entry
        /// object, and both value and expiry are overwritten, so Add("k", "v") after Add("k", "v",
        /// date) clears the expiry.
        /// </summary>
        public LocalePlace Add(string strKey, string strValue, DateTime? dtDateExpires)
        {
            if (string.IsNullOrEmpty(strKey))
            {
                return null;
            }
            LocalePlace lrItem;
            if (!_lstLicensePlaces.TryGetValue(strKey, out lrItem))
            {
                lrItem = new LocalePlace();
                _lstLicensePlaces.Add(strKey, lrItem);
            }
            lrItem.Value = strValue;
            lrItem.DateExpires = dtDateExpires;

            return lrItem;
        }

        public bool Remove(string strKey)
        {
            return _lstLicensePlaces.Remove(strKey);
        }

        public void Clear()
        {
            _lstLicensePlaces.Clear();
        }

        public bool HavePlace(string strKey)
        {
            return _lstLicensePlaces.ContainsKey(strKey);
        }

        internal void WriteXML(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("Places");
            foreach (KeyValuePair<string, LocalePlace> kvpLocalePlace in _lstLicensePlaces)
            {
                kvpLocalePlace.Value.WriteXML(xmlWriter, kvpLocalePlace.Key);
            }
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Expects the reader to be inside Places already, and returns at the closing Places tag.
        /// Each Place element is read to its end by LocalePlace.ReadXML before it is stored.
        /// </summary>
        internal void ReadXML(XmlReader xmlReader)
        {
            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:

                        if (xmlReader.Name == "Place")
                        {
                            string strKey = xmlReader.GetAttribute("Key");
                            LocalePlace liPlace = new LocalePlace();
                            liPlace.ReadXML(xmlReader);
                            // Dictionary.Add throws on a repeated key, including one that differs
                            // only by case, and on a missing Key attribute. FromCertificate turns
                            // either exception into a null result.
                            _lstLicensePlaces.Add(strKey, liPlace);
                        }

                        break;

                    case XmlNodeType.EndElement:

                        if (xmlReader.Name == "Places")
                        {
                            return;
                        }
                        break;
                    case XmlNodeType.Text:
                        break;
                }
            }
        }

        /// <summary>
        /// Appends each entry's value and expiry in dictionary enumeration order; the keys
        /// themselves are not included.
        /// </summary>
        internal StringBuilder AddValidationString(StringBuilder sbOutput)
        {
            foreach (KeyValuePair<string, LocalePlace> liPlace in _lstLicensePlaces)
            {
                liPlace.Value.AddValidationString(sbOutput);
            }

            return sbOutput;
        }
    }
}
