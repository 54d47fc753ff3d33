using WelmeLio.Core.Data.Schema.Shared;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WelmeLio.Core.Data.Schema.Model
{
    /// <summary>Stores information about an index.</summary>
    /// <remarks>
    /// This can be implemented as a unique constraint or a unique index, or
    /// as a primary key.
    /// </remarks>
    public class Index : IEnumerable<Field>
    {
        private readonly IndexCollection _icOwner;
        private readonly string _strName;
        /// <summary>
        /// Stores a bool despite the int prefix.
        /// </summary>
        private bool _intUnique;
        private readonly List<string> _lsFieldNames = new List<string>();

        /// <summary>
        /// A cache of resolved fields; null means it must be rebuilt. AddName and RemoveName reset
        /// it, but renaming or removing a field in the table does not.
        /// </summary>
        private List<Field> _lsFields;

        internal Index(IndexCollection icOwner, string strName)
        {
            _icOwner = icOwner;
            _strName = strName;
        }

        /// <summary>Access to the collection in which the index is a member.</summary>
        public IndexCollection Owner
        {
            get { return _icOwner; }
        }

        /// <summary>Whether the index requires unique values.</summary>
        public bool Unique
        {
            get { return _intUnique; }
            set { _intUnique = value; }
        }

        /// <summary>The name of the index.</summary>
        public string Name
        {
            get { return _strName; }
        }

        /// <summary>The number of fields in the index.</summary>
        public int Count
        {
            get
            {
                // While the owner has no table, the index reports zero fields even if names have
                // been added.
                if (ResolveNames())
                    return _lsFields.Count;
                return 0;
            }
        }

        /// <summary>Access a specific <see cref="Field"/> in the index by zero-based position.</summary>
        public Field this[int intIndex]
        {
            get
            {
                if (ResolveNames())
                    return _lsFields[intIndex];
                // Returns null without a table; with a table, an out-of-range position throws.
                return null;
            }
        }

        /// <summary>Returns an object that enumerates the fields in the index.</summary>
        public IEnumerator<Field> GetEnumerator()
        {
            if (ResolveNames())
                return _lsFields.GetEnumerator();
            return Enumerable.Empty<Field>().GetEnumerator();
        }

        /// <summary>Returns an object that enumerates the fields in the index.</summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            if (ResolveNames())
                return _lsFields.GetEnumerator();
            return Enumerable.Empty<Field>().GetEnumerator();
        }

        /// <summary>Add a new field to the index.</summary>
        /// <param name="strName">The name of the field to be added.</param>
        /// <returns>True if the field was added, or false if it was already in the index.</returns>
        public bool AddName(string strName)
        {
            // Names can be edited only while the owner has no table, so the cache, once built,
            // only becomes stale through changes to the table.
            if (_icOwner.Table != null)
                throw new System.Data.ReadOnlyException("Index cannot be changed once part of a table.");

            // Case-insensitive, so adding "ID" after "Id" returns false and keeps the original
            // spelling.
            int intIndex = _lsFieldNames.FindIndex(fld => string.Compare(strName, fld, StringComparison.OrdinalIgnoreCase) == 0);
            if (intIndex == -1)
            {
                _lsFieldNames.Add(strName);
                _lsFields = null;
                return true;
            }
            else
                return false;
        }

        /// <summary>Remove a field from the index.</summary>
        /// <param name="strName">The name of the field to be removed.</param>
        /// <returns>True if the field was removed, or false if it was not in the index.</returns>
        public bool RemoveName(string strName)
        {
            if (_icOwner.Table != null)
                throw new System.Data.ReadOnlyException("Index cannot be changed once part of a table.");

            int intIndex = _lsFieldNames.FindIndex(fld => string.Compare(strName, fld, StringComparison.OrdinalIgnoreCase) == 0);
            if (intIndex != -1)
            {
                _lsFieldNames.RemoveAt(intIndex);
                _lsFields = null;
                return true;
            }
            else
                return false;
        }

        /// <summary>Compare against another index.</summary>
        /// <returns>The <see cref="Name"/>s of the two indexes compared by string.</returns>
        public int CompareTo(object obj)
        {
            // Throws InvalidCastException for any non-Index. Index does not implement IComparable,
            // so sorting routines do not call this.
            var TestObj = (Index)obj;

            return string.Compare(Name, TestObj.Name, StringComparison.OrdinalIgnoreCase);
        }

        private bool ResolveNames()
        {
            if (_icOwner.Table == null)
                return false;
            if (_lsFields != null)
                return true;

            // Resolves each name against the table's fields, in the order the names were added.
            _lsFields = new List<Field>();
            foreach (string strFieldName in _lsFieldNames)
            {
                Field fld = _icOwner.Table.Fields.Find(strFieldName);
                // Names with no matching field are dropped silently, so Count can be less than the
                // number of names added.
                if (fld != null)
                    _lsFields.Add(fld);
            }
            return true;
        }
    }
}
