using System;

namespace WelmeLio.Core.Forms.Collections {
    // Simple class to store a per item entry in a pull-down list
    public class ListEntry : IComparable {
        /// <summary>
        /// Equals compares the stored Value with the other entry's Value, or with the other object
        /// itself, so an entry equals its raw value. Hashing uses the Value.
        /// </summary>
        private readonly string _strName;
        private readonly object _objValue;

        public ListEntry(object objValue) {
            _strName = objValue.ToString().Replace("_", " ");
            _objValue = objValue;
        }

        public ListEntry(string strName, object objValue) {
            _strName = strName;
            _objValue = objValue;
        }

        public string Name { get { return _strName; } }

        public object Value { get { return _objValue; } }

        public override string ToString() { return _strName; }

        public override bool Equals(object obj) {
            var leOther = obj as ListEntry;
            return Equals(_objValue, leOther != null ? leOther._objValue : obj);
        }

        public override int GetHashCode() { return _objValue == null ? 0 : _objValue.GetHashCode(); }

        /// <summary>
        /// Any argument other than a ListEntry throws InvalidCastException. Names are compared
        /// ignoring case.
        /// </summary>
        public int CompareTo(object obj) {
            var leSub = (ListEntry)obj;
            return string.Compare(_strName, leSub._strName, true);
        }
    }
}
