/*
 * Holds ListEntry items in an ArrayList and exposes them through the non-generic IList.
 * Constructors fill it from an enum's members or from a set of objects, reading a display name and
 * optionally a value through reflection on caller-named properties. Without a value property, the
 * object itself becomes the value. IList members that add or replace items throw
 * InvalidCastException for anything but a ListEntry. Removal, lookup, counting and enumeration go
 * straight to the ArrayList.
 */
using System;
using System.Collections;
using System.Reflection;

namespace WelmeLio.Core.Forms.Collections {
    // Create a collection object for ListEntry objects
    public class ListEntryCollection : IList {
        private readonly ArrayList _alValues = new ArrayList();

        public ListEntryCollection() { }

        /// <summary>
        /// A type that is not an enum leaves the collection empty rather than throwing. Each member
        /// name becomes the display name with underscores turned to spaces, so Light_Blue shows as
        /// "Light Blue", and the parsed enum value is stored as the entry value.
        /// </summary>
        public ListEntryCollection(System.Type typeEnum) {
            if (typeEnum.IsEnum) {
                // Iterate through the items in the Enum and add them to the list
                foreach (string strEnum in Enum.GetNames(typeEnum)) {
                    _alValues.Add(new ListEntry(strEnum.Replace("_", " "), Enum.Parse(typeEnum, strEnum)));
                }
            }
        }

        /// <summary>
        /// The name property is looked up once on the first item's type and reused for every later
        /// item, so all items must share that property. The item itself becomes the entry value.
        /// The property's value is cast to string, so a non-string property throws
        /// InvalidCastException.
        /// </summary>
        public ListEntryCollection(IEnumerable colData, string strNameProperty) {
            PropertyInfo miName = null;

            // Iterate through the items in the array
            foreach (object obj in colData) {
                if (miName == null)
                    miName = obj.GetType().GetProperty(strNameProperty);

                _alValues.Add(new ListEntry((string)miName.GetValue(obj, null), obj));
            }
        }

        /// <summary>
        /// Same as the name-only overload, except that each entry's value is read from a second
        /// property instead of being the item itself.
        /// </summary>
        public ListEntryCollection(IEnumerable colData, string strNameProperty, string strValueProperty) {
            PropertyInfo miName = null;
            PropertyInfo miValue = null;

            // Iterate through the items in the array
            foreach (object obj in colData) {
                if (miName == null) {
                    miName = obj.GetType().GetProperty(strNameProperty);
                }

                if (miValue == null) {
                    miValue = obj.GetType().GetProperty(strValueProperty);
                }

                _alValues.Add(new ListEntry((string)miName.GetValue(obj, null), miValue.GetValue(obj, null)));
            }
        }

        /// <summary>
        /// For an ICollection argument, C# picks this overload over the IEnumerable one. The Count
        /// check is needed because arrData[0] is read to resolve the property, and an empty array
        /// would throw.
        /// </summary>
        public ListEntryCollection(ICollection colData, string strNameProperty) {
            if (colData.Count > 0) {
                var arrData = new object[colData.Count];
                colData.CopyTo(arrData, 0);

                PropertyInfo miName = arrData[0].GetType().GetProperty(strNameProperty);

                for (int nItem = 0; nItem < arrData.Length; nItem++) {
                    _alValues.Add(new ListEntry((string)miName.GetValue(arrData[nItem], null), arrData[nItem]));
                }
            }
        }

        public ListEntryCollection(ICollection colData, string strNameProperty, string strValueProperty) {
            if (colData.Count > 0) {
                var arrData = new object[colData.Count];
                colData.CopyTo(arrData, 0);

                PropertyInfo miName = arrData[0].GetType().GetProperty(strNameProperty);
                PropertyInfo miValue = arrData[0].GetType().GetProperty(strValueProperty);

                for (int nItem = 0; nItem < arrData.Length; nItem++) {
                    _alValues.Add(new ListEntry((string)miName.GetValue(arrData[nItem], null), miValue.GetValue(arrData[nItem], null)));
                }
            }
        }

        public bool IsReadOnly { get { return false; } }

        public ListEntry this[int index] { get { return (ListEntry)_alValues[index]; } set { _alValues[index] = value; } }

        /// <summary>
        /// Explicit IList indexer for callers that only see IList. Unlike the typed indexer it
        /// checks the type, so null or any non-ListEntry throws.
        /// </summary>
        object IList.this[int index] {
            get { return _alValues[index]; }

            set {
                // Ensure the object is valid
                if (!(value is ListEntry)) {
                    throw new InvalidCastException("Collection can only contain ListEntry objects");
                }

                // Replace the list entry
                _alValues[index] = value;
            }
        }

        public void RemoveAt(int index) { _alValues.RemoveAt(index); }

        public void Insert(int index, object value) {
            // Ensure the object is valid
            if (!(value is ListEntry)) {
                throw new InvalidCastException("Collection can only contain ListEntry objects");
            }

            _alValues.Insert(index, value);
        }

        public void Remove(object value) { _alValues.Remove(value); }

        public bool Contains(object value) { return _alValues.Contains(value); }

        public void Clear() { _alValues.Clear(); }

        public int IndexOf(object value) { return _alValues.IndexOf(value); }

        public int Add(object value) {
            // Ensure the object is valid
            if (!(value is ListEntry)) {
                throw new InvalidCastException("Collection can only contain ListEntry objects");
            }

            return _alValues.Add(value);
        }

        public bool IsFixedSize { get { return false; } }

        public bool IsSynchronized { get { return _alValues.IsSynchronized; } }

        public int Count { get { return _alValues.Count; } }

        public void CopyTo(Array array, int index) { _alValues.CopyTo(array, index); }

        /// <summary>
        /// Returns the collection itself as the lock object, not the inner ArrayList.
        /// </summary>
        public object SyncRoot { get { return this; } }

        public IEnumerator GetEnumerator() { return _alValues.GetEnumerator(); }

        /// <summary>
        /// Linear scan comparing each entry's stored Value with static object.Equals, so two nulls
        /// match. Returns the first matching index, or -1.
        /// </summary>
        private int _IndexOfValue(object value) {
            for (int n = 0; n < _alValues.Count; n++) {
                if (Equals(((ListEntry)_alValues[n]).Value, value)) {
                    return n;
                }
            }
            return -1;
        }
    }
}
