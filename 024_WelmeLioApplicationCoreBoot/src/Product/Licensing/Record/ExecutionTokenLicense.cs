/*
 * Holds per-license validation entries for an execution token: each ExecutionTokenLicense pairs a
 * license ID with a validation status, and ExecutionTokenLicenseCollection keeps them ordered by
 * ID so lookups can binary-search. Entries are added or updated through Add, written out as a
 * Licenses element of License children by WriteXML, and rebuilt by ReadXML, which appends them in
 * document order. AddValidationString emits each entry as "id:status:" in list order, so the order
 * of the list is part of the resulting string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Helper;
using WelmeLio.Core.Extensions;

namespace WelmeLio.ApplicationCore.Boot.Product.Licensing.Record
{
    /// <summary>
    /// One license entry. The ID is set at construction or by ReadXML; the status can also be
    /// changed inside the assembly, which the collection's Add does on every call.
    /// </summary>
    public class ExecutionTokenLicense
    {
        #region Fields

        private Guid _guidLicenseID;

        private LicenseValidationStatus _validationStatus;

        #endregion

        #region Constructors and Destructors

        internal ExecutionTokenLicense()
        {
        }

        internal ExecutionTokenLicense(Guid guidLicenseID)
        {
            _guidLicenseID = guidLicenseID;
        }

        /// <summary>
        /// Copies the ID and status into a new object, so a collection built from a copy does not
        /// share entries with its source.
        /// </summary>
        internal ExecutionTokenLicense(ExecutionTokenLicense licenseOption)
        {
            _guidLicenseID = licenseOption.LicenseID;
            _validationStatus = licenseOption.ValidationStatus;
        }

        #endregion

        #region Public Properties

        public Guid LicenseID
        {
            get { return _guidLicenseID; }
        }

        public LicenseValidationStatus ValidationStatus
        {
            get { return _validationStatus; }
            internal set { _validationStatus = value; }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Writes a License element holding the ID in Guid's default hyphenated form and the status
        /// enum name, under the same names that ReadXML matches.
        /// </summary>
        internal void WriteXML(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("License");

            LicenseHelper.WriteEntry(xmlWriter, "LicenseID", _guidLicenseID.ToString());
            LicenseHelper.WriteEntry(xmlWriter, "ValidationStatus", _validationStatus.ToString());

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Expects the reader to be on the License start element and consumes nodes up to and
        /// including its end tag. The last element name seen decides which field a text node sets,
        /// and each end tag resets it so text outside a field is ignored.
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

                        if (xmlReader.Name == "License")
                            return;
                        break;
                    case XmlNodeType.Text:
                        switch (strElementStatus)
                        {
                            case "LicenseID":
                                _guidLicenseID = new Guid(xmlReader.Value);
                                break;
                            case "ValidationStatus":
                                // Enum.Parse is case-sensitive here and throws ArgumentException
                                // on an unknown name; numeric text is also accepted.
                                _validationStatus = (LicenseValidationStatus) Enum.Parse(typeof(LicenseValidationStatus), xmlReader.Value);
                                break;
                        }
                        break;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Appends "id:status:" to the shared builder and returns it for chaining; an entry with
        /// status Unknown adds its GUID followed by ":Unknown:", and the record's
        /// MakeValidationString later lowercases the whole string.
        /// </summary>
        internal StringBuilder AddValidationString(StringBuilder sbOutput)
        {
            sbOutput.Append(_guidLicenseID);
            sbOutput.Append(":");
            sbOutput.Append(_validationStatus);
            sbOutput.Append(":");

            return sbOutput;
        }

        #endregion
    }

    /// <summary>
    /// Lookups binary-search on LicenseID and treat a negative result as the complement of the
    /// insertion point, so they depend on the list staying sorted by ID. Add preserves that order;
    /// ReadXML appends as read, so lookups rely on the XML listing licenses in ascending ID order,
    /// as WriteXML produces from a sorted list.
    /// </summary>
    public class ExecutionTokenLicenseCollection : IEnumerable<ExecutionTokenLicense>
    {
        #region Fields

        private readonly ExecutionTokenRecord _lrOwner;
        private readonly List<ExecutionTokenLicense> _lstExecutionTokenLicenses = new List<ExecutionTokenLicense>();

        #endregion

        #region Constructors

        internal ExecutionTokenLicenseCollection(ExecutionTokenRecord lrOwner)
        {
            _lrOwner = lrOwner;
        }

        /// <summary>
        /// Builds a deep copy: each source entry is duplicated through the copy constructor,
        /// keeping the source order.
        /// </summary>
        internal ExecutionTokenLicenseCollection(ExecutionTokenRecord eccOwner, IEnumerable<ExecutionTokenLicense> validationTokensCopy)
        {
            _lrOwner = eccOwner;
            foreach (var executionToken in validationTokensCopy)
            {
                _lstExecutionTokenLicenses.Add(new ExecutionTokenLicense(executionToken));
            }
        }

        #endregion

        #region Public Properties

        public int Count
        {
            get { return _lstExecutionTokenLicenses.Count; }
        }

        public ExecutionTokenLicense this[int intIndex]
        {
            get { return _lstExecutionTokenLicenses[intIndex]; }
        }

        #endregion

        #region Public Methods and Operators

        public IEnumerator<ExecutionTokenLicense> GetEnumerator()
        {
            return _lstExecutionTokenLicenses.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _lstExecutionTokenLicenses.GetEnumerator();
        }

        /// <summary>
        /// Inserts or updates: an empty GUID is refused with null and nothing changes; an existing
        /// ID keeps its object and position and only its status is overwritten, so adding the same
        /// ID twice with different statuses leaves one entry with the second status.
        /// </summary>
        public ExecutionTokenLicense Add(Guid guidLicenseID, LicenseValidationStatus validationStatus)
        {
            if (guidLicenseID == Guid.Empty)
                return null;

            ExecutionTokenLicense executionTokenLicense;

            int intIndex = _lstExecutionTokenLicenses.BinarySearch(guidLicenseID, (id, token) => token.LicenseID.CompareTo(id));
            if (intIndex < 0)
            {
                executionTokenLicense = new ExecutionTokenLicense(guidLicenseID);
                // ~intIndex turns the negative search result back into the insertion point that
                // keeps the list sorted, e.g. -3 becomes 2.
                _lstExecutionTokenLicenses.Insert(~intIndex, executionTokenLicense);
            }
            else
            {
                executionTokenLicense = _lstExecutionTokenLicenses[intIndex];
            }

            executionTokenLicense.ValidationStatus = validationStatus;

            return executionTokenLicense;
        }

        public bool Remove(Guid guidLicenseID)
        {
            int intSearchResult = _lstExecutionTokenLicenses.BinarySearch(guidLicenseID, (id, token) => token.LicenseID.CompareTo(id));
            if (intSearchResult >= 0)
            {
                _lstExecutionTokenLicenses.RemoveAt(intSearchResult);
                return true;
            }
            return false;
        }

        public void Clear()
        {
            _lstExecutionTokenLicenses.Clear();
        }

        public int IndexOf(Guid guidLicenseID)
        {
            int intSearchResult = _lstExecutionTokenLicenses.BinarySearch(guidLicenseID, (id, token) => token.LicenseID.CompareTo(id));
            if (intSearchResult < 0)
                return -1;

            return intSearchResult;
        }

        public bool Contains(Guid guidLicenseID)
        {
            int intSearchResult = _lstExecutionTokenLicenses.BinarySearch(guidLicenseID, (id, token) => token.LicenseID.CompareTo(id));
            return intSearchResult >= 0;
        }

        /// <summary>
        /// A missing ID reports Unknown, so callers cannot tell an absent license from one stored
        /// with status Unknown.
        /// </summary>
        public LicenseValidationStatus LicenseStatus(Guid guidLicenseID)
        {
            int intSearchResult = _lstExecutionTokenLicenses.BinarySearch(guidLicenseID, (id, token) => token.LicenseID.CompareTo(id));
            if (intSearchResult >= 0)
            {
                return _lstExecutionTokenLicenses[intSearchResult].ValidationStatus;
            }

            return LicenseValidationStatus.Unknown;
        }
        
        /// <summary>
        /// Wraps the list in a LINQ iterator: the sequence is evaluated lazily, so it reflects
        /// later changes, and it cannot be cast back to the list to modify it.
        /// </summary>
        public IEnumerable<ExecutionTokenLicense> Licenses()
        {
            return _lstExecutionTokenLicenses.Where(validationToken => true);
        }

        public override string ToString()
        {
            return ToString("-");
        }

        /// <summary>
        /// Joins only the statuses, not the IDs, with the separator between them; two entries both
        /// Unknown give "Unknown-Unknown" and an empty collection gives an empty string.
        /// </summary>
        public string ToString(string strSeparator)
        {
            StringBuilder sb = new StringBuilder();

            foreach (var option in _lstExecutionTokenLicenses)
            {
                if (sb.Length > 0)
                    sb.Append(strSeparator);

                sb.Append(option.ValidationStatus);
            }

            return sb.ToString();
        }

        internal void WriteXML(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("Licenses");

            foreach (ExecutionTokenLicense validationToken in _lstExecutionTokenLicenses)
            {
                validationToken.WriteXML(xmlWriter);
            }

            xmlWriter.WriteEndElement();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Consumes nodes until the closing Licenses tag. Each License start is handed to the
        /// entry's own ReadXML, which reads through its closing tag before this loop resumes.
        /// Existing entries are kept and read entries are appended without duplicate checks.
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
                            case "License":
                                ExecutionTokenLicense executionTokenLicense = new ExecutionTokenLicense();

                                executionTokenLicense.ReadXML(xmlReader);

                                _lstExecutionTokenLicenses.Add(executionTokenLicense);
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (xmlReader.Name == "Licenses")
                            return;
                        break;
                    case XmlNodeType.Text:
                        break;
                }
            }
        }

        internal StringBuilder AddValidationString(StringBuilder sbOutput)
        {
            foreach (ExecutionTokenLicense executionTokenLicense in _lstExecutionTokenLicenses)
            {
                executionTokenLicense.AddValidationString(sbOutput);
            }

            return sbOutput;
        }

        #endregion
    }
}
