/*
 * Holds a table's named indexes in insertion order with case-insensitive name lookup. It becomes
 * read-only for Add and Remove once a Table takes it through SetOwner. Add doubles as
 * get-or-create, so Add and the string indexer never produce two entries with the same name.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.Data.Schema.Model
{
    public class IndexCollection : IEnumerable<Index>
    {
        private Table _tblOwner;
        readonly List<Index> _lstIndexs = new List<Index>();

        public IndexCollection()
        {
            _tblOwner = null;
        }

        public Table Table => _tblOwner;
        public int Count => _lstIndexs.Count;

        public Index this[int intIndex] => _lstIndexs[intIndex];
        /// <summary>
        /// Reading by name creates the index if it is missing. After ownership it throws even for
        /// an existing name, because Add checks the owner first.
        /// </summary>
        public Index this[string strName] => Add(strName);

        public IEnumerator<Index> GetEnumerator()
        {
            return _lstIndexs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _lstIndexs.GetEnumerator();
        }

        /// <summary>
        /// A name that differs only by case returns the existing entry. A new Index is given this
        /// collection as its parent.
        /// </summary>
        public Index Add(string strName)
        {
            if (_tblOwner != null)
            {
                throw new System.Data.ReadOnlyException("Index cannot be changed once part of a table.");
            }
            Index idxNameItem;
            int intIndex = IndexOf(strName);

            if (intIndex != -1)
            {
                idxNameItem = _lstIndexs[intIndex];
            }
            else
            {
                idxNameItem = new Index(this, strName);
                _lstIndexs.Add(idxNameItem);
            }
            return idxNameItem;
        }

        /// <summary>
        /// An unknown name is ignored silently.
        /// </summary>
        public void Remove(string strName)
        {
            if (_tblOwner != null)
            {
                throw new System.Data.ReadOnlyException("Index cannot be changed once part of a table.");
            }
            int intFieldIndex = IndexOf(strName);

            if (intFieldIndex != -1)
            {
                _lstIndexs.RemoveAt(intFieldIndex);
            }
        }

        /// <summary>
        /// A pure lookup, unlike the string indexer. It returns null for an unknown name and still
        /// works after ownership.
        /// </summary>
        public Index Find(string strName)
        {
            int intIndex = IndexOf(strName);
            if (intIndex != -1)
            {
                return _lstIndexs[intIndex];
            }
            return null;
        }
        public bool Contains(string strName)
        {
            return (IndexOf(strName) != -1);
        }
        public int IndexOf(string strName)
        {
            // OrdinalIgnoreCase makes "PK_Orders" and "pk_orders" the same index.
            return (_lstIndexs.FindIndex(fld => string.Compare(strName, fld.Name, StringComparison.OrdinalIgnoreCase) == 0));
        }

        /// <summary>
        /// Internal, so only code in this library, such as Table's constructors, can lock the
        /// collection.
        /// </summary>
        internal void SetOwner(Table tblOwner)
        {
            _tblOwner = tblOwner;
        }
    }
}
