/*
 * Keeps an ordered list of parameters whose names are unique, ignoring case, and raises
 * ParametersChanged after changes that add, remove or clear items. Lookups go through IndexOf, a
 * linear ordinal case-insensitive scan shared by Find, Contains, Remove, the string indexer and
 * the Add overloads. Single-name Add returns an existing parameter instead of adding a duplicate,
 * whereas the bulk Add replaces existing entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.Data.Direct.Access
{

    public class ParameterCollection : IEnumerable<Parameter>
    {
        public event EventHandler ParametersChanged;

        private readonly List<Parameter> _lstParameters = new List<Parameter>();

        /// <summary>
        /// Only derived types or this assembly can create instances.
        /// </summary>
        protected internal ParameterCollection() { }

        public Int32 Count { get { return _lstParameters.Count; } }

        public Parameter this[Int32 intIndex]
        { get { return _lstParameters[intIndex]; } }

        public Parameter this[String strIndex]
        {
            get
            {
                Parameter p = Find(strIndex);
                // Unlike Find, which returns null, the indexer throws for a missing name.
                if (p == null) { throw new ArgumentException("Parameter '" + strIndex + "' is not in the list."); }
                return p;
            }
        }

        public IEnumerator<Parameter> GetEnumerator()
        { return _lstParameters.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator()
        { return _lstParameters.GetEnumerator(); }

        protected void OnParametersChanged()
        { if (ParametersChanged != null) { ParametersChanged(this, EventArgs.Empty); } }

        public Parameter Add(String strName)
        {
            Parameter p = null;
            p = Find(strName);
            // The existing name wins: Add("ID") after Add("id") returns the first parameter, and
            // no event fires.
            if (p == null)
            {
                p = new Parameter(strName);
                _lstParameters.Add(p);
                OnParametersChanged();
            }
            return p;
        }

        public Parameter Add(String strName, System.Data.DbType dbType)
        {
            Parameter p = null;
            p = Find(strName);
            // When the name already exists, the dbType passed in is ignored and the existing
            // parameter keeps its type.
            if (p == null)
            {
                p = new Parameter(strName, dbType);
                _lstParameters.Add(p);
                OnParametersChanged();
            }
            return p;
        }

        public Parameter Add(String strName, System.Data.DbType dbType, Object objValue)
        {
            // The value is assigned even when Add returned an existing parameter, so it overwrites
            // the old value.
            Parameter p = Add(strName, dbType);
            p.Value = objValue;
            return p;
        }

        public void Add(IEnumerable<Parameter> enumParams)
        {
            foreach (Parameter p in enumParams)
            { Remove(p.Name); _lstParameters.Add(p); }
            OnParametersChanged();
        }

        public void Remove(String strName)
        {
            Int32 intIndex = IndexOf(strName);
            if (intIndex != -1) { _lstParameters.RemoveAt(intIndex); OnParametersChanged(); }
        }

        public void Clear()
        { _lstParameters.Clear(); OnParametersChanged(); }

        public Boolean Contains(String strName)
        { return (IndexOf(strName) != -1); }

        public Parameter Find(String strName)
        {
            Int32 intIndex = IndexOf(strName);
            return (intIndex != -1) ? _lstParameters[intIndex] : null;
        }

        public Int32 IndexOf(String strName)
        {
            for (Int32 intIndex = 0; intIndex < _lstParameters.Count; intIndex++)
            {
                if (String.Compare(_lstParameters[intIndex].Name, strName, StringComparison.OrdinalIgnoreCase) == 0)
                { return intIndex; }
            }
            return -1;
        }
    }
}
