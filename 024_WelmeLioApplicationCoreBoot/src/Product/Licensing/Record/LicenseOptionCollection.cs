/*
 * Keeps a license record's options sorted by role, compared ordinally ignoring case, so Add,
 * Remove, IndexOf and HaveOption can binary-search by role. Add inserts or overwrites, and each
 * change through Add, Remove or Clear resets a cached Weight score. Options are serialized as an
 * Options element of Option children and read back in document order, and AddValidationString
 * concatenates each option's segment in list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Interface;
using WelmeLio.Core.Extensions;

namespace WelmeLio.ApplicationCore.Boot.Product.Licensing.Record
{
    public class LicenseOptionCollection : ILicenseOptionCollection
    {
        #region Fields

        private readonly ILicenseRecord _lrOwner;
        /// <summary>
        /// Cached result of Weight; null means it is recomputed on the next read.
        /// </summary>
        private int? _intOptionsWeight;
        private readonly List<LicenseOption> _lstLicenseOptions = new List<LicenseOption>();

        #endregion

        #region Constructors

        internal LicenseOptionCollection(ILicenseRecord lrOwner)
        {
            _lrOwner = lrOwner;
        }

        internal LicenseOptionCollection(ILicenseRecord eccOwner, IEnumerable<ILicenseOption> licenseOptionsCopy)
        {
            _lrOwner = eccOwner;
            foreach (var licenseOption in licenseOptionsCopy)
            {
                _lstLicenseOptions.Add(new LicenseOption(licenseOption));
            }
        }

        #endregion

        #region Public Properties

        public int Count
        {
            get { return _lstLicenseOptions.Count; }
        }

        /// <summary>
        /// Sums over currently valid options: a role exactly equal to "LITE" (case-sensitive,
        /// unlike the lookups) scores -1, a non-expiring option +2 and an expiring one +1. For
        /// example LITE, one permanent option, one future-dated option and one expired option give
        /// -1 + 2 + 1 = 2. The sum is taken once against the clock at that moment and kept until
        /// Add, Remove or Clear resets it.
        /// </summary>
        public int Weight
        {
            get
            {
                if (_intOptionsWeight == null)
                {
                    _intOptionsWeight = 0;

                    foreach (LicenseOption licenseOption in _lstLicenseOptions.Where(licenseOption => licenseOption.IsValid()))
                    {
                        if (licenseOption.Role == "LITE")
                            _intOptionsWeight -= 1;
                        else if (licenseOption.DateExpires == null)
                            _intOptionsWeight += 2;
                        else
                            _intOptionsWeight += 1;
                    }
                }
                return (int) _intOptionsWeight;
            }
        }

        public ILicenseOption this[int intIndex]
        {
            get { return _lstLicenseOptions[intIndex]; }
        }

        #endregion

        #region Public Methods and Operators

        public IEnumerator<ILicenseOption> GetEnumerator()
        {
            return _lstLicenseOptions.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _lstLicenseOptions.GetEnumerator();
        }

        public ILicenseOption Add(string strRole, string strName)
        {
            return Add(strRole, strName, null);
        }

        /// <summary>
        /// A null or empty role returns null and changes nothing. A role already present in any
        /// case keeps its stored spelling and position while its name and expiry are replaced, so
        /// Add("pro", "A") then Add("PRO", "B") leaves one option with role "pro" and name "B". The
        /// two-argument overload passes a null expiry, so it also clears an existing expiry.
        /// </summary>
        public ILicenseOption Add(string strRole, string strName, DateTime? dtDateExpires)
        {
            if (string.IsNullOrEmpty(strRole))
                return null;

            LicenseOption licenseOption;

            int intIndex = _lstLicenseOptions.BinarySearch(strRole, (role, option) => string.Compare(option.Role, role, StringComparison.OrdinalIgnoreCase));
            if (intIndex < 0)
            {
                licenseOption = new LicenseOption(strRole);
                // ~intIndex converts the negative search result into the insertion point that
                // keeps roles sorted.
                _lstLicenseOptions.Insert(~intIndex, licenseOption);
            }
            else
            {
                licenseOption = _lstLicenseOptions[intIndex];
            }

            licenseOption.Name = strName;
            licenseOption.DateExpires = dtDateExpires;

            _intOptionsWeight = null;

            return licenseOption;
        }

        public bool Remove(string strRole)
        {
            int intSearchResult = _lstLicenseOptions.BinarySearch(strRole, (role, option) => string.Compare(option.Role, role, StringComparison.OrdinalIgnoreCase));
            if (intSearchResult >= 0)
            {
                _lstLicenseOptions.RemoveAt(intSearchResult);

                _intOptionsWeight = null;

                return true;
            }
            return false;
        }

        public void Clear()
        {
            _lstLicenseOptions.Clear();

            _intOptionsWeight = null;
        }

        public int IndexOf(string strRole)
        {
            int intSearchResult = _lstLicenseOptions.BinarySearch(strRole, (role, option) => string.Compare(option.Role, role, StringComparison.OrdinalIgnoreCase));
            if (intSearchResult < 0)
                return -1;

            return intSearchResult;
        }

        /// <summary>
        /// True only when the role is present and has not expired; IndexOf, by contrast, also finds
        /// expired options.
        /// </summary>
        public bool HaveOption(string strRole)
        {
            int intSearchResult = _lstLicenseOptions.BinarySearch(strRole, (role, option) => string.Compare(option.Role, role, StringComparison.OrdinalIgnoreCase));
            return intSearchResult >= 0 && _lstLicenseOptions[intSearchResult].IsValid();
        }

        public IEnumerable<ILicenseOption> OptionRoles()
        {
            return _lstLicenseOptions.Where(licenseOption => true);
        }

        /// <summary>
        /// Filters lazily, so expiry is checked against the clock each time the sequence is
        /// enumerated, not when this method is called.
        /// </summary>
        public IEnumerable<ILicenseOption> ValidOptionRoles()
        {
            return _lstLicenseOptions.Where(licenseOption => licenseOption.IsValid());
        }

        public override string ToString()
        {
            return ToString("-");
        }

        /// <summary>
        /// Joins the roles in sorted order with the separator, e.g. roles "A" and "B" give "A-B";
        /// expired options are included.
        /// </summary>
        public string ToString(string strSeparator)
        {
            StringBuilder sb = new StringBuilder();

            foreach (var option in _lstLicenseOptions)
            {
                if (sb.Length > 0)
                    sb.Append(strSeparator);

                sb.Append(option.Role);
            }

            return sb.ToString();
        }

        internal void WriteXML(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("Options");

            foreach (LicenseOption licenseOption in _lstLicenseOptions)
            {
                licenseOption.WriteXML(xmlWriter);
            }

            xmlWriter.WriteEndElement();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Consumes nodes through the closing Options tag, handing each Option start to
        /// LicenseOption.ReadXML and appending the result; existing options are kept.
        /// </summary>
        internal void ReadXML(XmlReader xmlReader)
        {
            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xmlReader.Name)
                        {
                            case "Option":
                                LicenseOption option = new LicenseOption();

                                option.ReadXML(xmlReader);

                                _lstLicenseOptions.Add(option);
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (xmlReader.Name == "Options")
                            return;
                        break;
                    case XmlNodeType.Text:
                        break;
                }
            }
        }

        internal StringBuilder AddValidationString(StringBuilder sbOutput)
        {
            foreach (LicenseOption licenseOption in _lstLicenseOptions)
            {
                licenseOption.AddValidationString(sbOutput);
            }

            return sbOutput;
        }

        #endregion
    }
}
