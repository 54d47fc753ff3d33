using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace WelmeLio.ApplicationCore.Common.Location.Record
{
    /// <summary>
    /// Keys are compared case-insensitively with the invariant culture, so "Name" and "NAME"
    /// address the same place.
    /// </summary>
    public class LocalePlaceCollection : IEnumerable<KeyValuePair<string, LocalePlace>>
    {
        private readonly LocaleRecord _lrOwner;
        private readonly Dictionary<string, LocalePlace> _lstLicensePlaces = new Dictionary<string,LocalePlace>(StringComparer.InvariantCultureIgnoreCase);

        #region Constructors
        internal LocalePlaceCollection(LocaleRecord lrOwner)
        {
            _lrOwner = lrOwner;
        }

        /// <summary>
        /// Copies each place so the new collection shares no LocalePlace objects with the source.
        /// The source keys are already unique under the same comparer, so Add does not hit
        /// duplicates.
        /// </summary>
        internal LocalePlaceCollection(LocaleRecord eccOwner, IEnumerable<KeyValuePair<string, LocalePlace>> localePlacesCopy)
        {
            _lrOwner = eccOwner;

            foreach (KeyValuePair<string, LocalePlace> kvp in localePlacesCopy)
            {
                _lstLicensePlaces.Add(kvp.Key, new LocalePlace(kvp.Value));
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the number of license properties in this collection
        /// </summary>
        public int Count => _lstLicensePlaces.Count;

        /// <summary>
        /// Gets the license place that from indexed key supplied.
        /// </summary>
        /// <param name="strKey"></param>
        /// <returns></returns>
        public LocalePlace this[string strKey]
        {
            get
            {
                LocalePlace lp;
                // A missing key gives null rather than KeyNotFoundException. A null key still
                // throws ArgumentNullException from the dictionary.
                return (_lstLicensePlaces.TryGetValue(strKey, out lp) ? lp : null);
            }
        }
        #endregion

        #region IEnumerable<KeyValuePair<string,LocalePlace>> Members

        public IEnumerator<KeyValuePair<string, LocalePlace>> GetEnumerator()
        {
            return _lstLicensePlaces.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _lstLicensePlaces.GetEnumerator();
        }
        #endregion


        #region Collection methods

        public LocalePlace Add(string strKey, string strValue)
        {
            return Add(strKey, strValue, null);
        }

        /// <summary>
        /// Adds a new license property.
        /// </summary>
        /// <param name="strKey"></param>
        /// <param name="strValue"></param>
        /// <param name="dtDateExpires"></param>
        /// <returns></returns>
        public LocalePlace Add(string strKey, string strValue, DateTime? dtDateExpires)
        {
            // A null or empty key adds nothing and returns null.
            if (string.IsNullOrEmpty(strKey))
            {
                return null;
            }

            LocalePlace lpValue; //Either get an existing property or create a new one

            // An existing key reuses its LocalePlace, so references already held by callers see
            // the new value. The expiry is replaced too, and the two-argument overload clears it.
            if (!_lstLicensePlaces.TryGetValue(strKey, out lpValue))
            {
                lpValue = new LocalePlace();
                _lstLicensePlaces.Add(strKey, lpValue);
            }

            // rather than create a shiny new license place, we repurpose the original object
            lpValue.Value = strValue;
            lpValue.DateExpires = dtDateExpires;

            return lpValue;
        }

        /// <summary>
        /// Removes a license property by key.
        /// </summary>
        /// <param name="strKey"></param>
        /// <returns></returns>
        public bool Remove(string strKey)
        {
            return _lstLicensePlaces.Remove(strKey);
        }

        /// <summary>
        /// Removes all license properties
        /// </summary>
        public void Clear()
        {
            _lstLicensePlaces.Clear();
        }

        /// <summary>
        /// Checks the collection to see if it contains a license place with the key supplied. 
        /// Will not check if it is a valid form of value only that it is in the license.
        /// </summary>
        /// <param name="strKey"></param>
        /// <returns></returns>
        public bool HavePlace(string strKey)
        {
            return _lstLicensePlaces.ContainsKey(strKey);
        }
        
        #endregion

        #region XML

        internal void WriteXML(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("Places");

            // The validation string uses this same dictionary enumeration order. Signing and
            // verifying must therefore see the places in the same order.
            foreach (KeyValuePair<string, LocalePlace> kvp in _lstLicensePlaces)
            {
                kvp.Value.WriteXML(xmlWriter, kvp.Key);
            }

            xmlWriter.WriteEndElement();
        }

        internal void ReadXML(XmlReader xmlReader)
        {
            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (xmlReader.Name == "Place")
                        {
                            // A missing Key attribute makes Add throw ArgumentNullException. A key
                            // repeated in any letter case throws ArgumentException. Both propagate
                            // to the loader.
                            string strKey = xmlReader.GetAttribute("Key");

                            LocalePlace lp = new LocalePlace();
                            lp.ReadXML(xmlReader);

                            _lstLicensePlaces.Add(strKey, lp);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        // Stops on the Places end element so the record's reader continues with
                        // the remaining entries.
                        if (xmlReader.Name == "Places")
                        {
                            return;
                        }
                        break;
                }
            }
        }

        #endregion

        /// <summary>
        /// Only values and expiries are appended, in dictionary order. Keys are left out.
        /// </summary>
        internal StringBuilder AddValidationString(StringBuilder sbOutput)
        {
            foreach (KeyValuePair<string, LocalePlace> kvp in _lstLicensePlaces)
            {
                kvp.Value.AddValidationString(sbOutput);
            }

            return sbOutput;
        }
    }
}
