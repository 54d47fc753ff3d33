using System;
using WelmeLio.Core.Text.Extensions;

namespace WelmeLio.Core.Text.Helper
{
    /// <summary>
    /// Simple list entry with a display name and value. The display name will be automatically deduced from the
    /// Value.ToString()
    /// </summary>
    public class ListEntry<T> : IEquatable<ListEntry<T>>
    {
        #region Members
        /// <summary>
        /// Equality and hash code use only this value; the name plays no part.
        /// </summary>
        private readonly T _tValue;
        private string _strName;
        #endregion

        #region Constructors
        public ListEntry(T value)
        {
            this._tValue = value;
        }
        public ListEntry(string strName)
        {
            this._strName = strName;
        }
        public ListEntry(string strName, T value)
        {
            this._strName = strName;
            this._tValue = value;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The Value of this ListEntry
        /// </summary>
        public T Value => _tValue;
        /// <summary>
        /// The Display Name for this ListEntry. A null value will be returned, if both the Name and Value parameters are null;
        /// </summary>
        public string Name
        {
            get
            {
                // Name is derived lazily from ToString and then cached; a null value with no name
                // gives null on every call.
                if ((_strName == null) && (null != _tValue))
                {
                    _strName = _tValue.ToString().AddSpace();
                }

                return _strName;
            }
        }
        #endregion

        /// <summary>
        /// Returns the string representation of the Name
        /// </summary>
        /// <returns>The string representation of the Name</returns>
        public override string ToString()
        {
            return Name;
        }

        #region IEquatable
        /// <summary>
        /// Checks if the object is of this type and equal. This implementation is here due to the code comments.
        /// </summary>
        /// <param name="obj">The object to compare</param>
        /// <returns>True if equal, otherwise false.</returns>
        public override bool Equals(object obj)
        {
            // Passing to the typed overload keeps the comparison in one place, value against
            // value.
            if (!(obj is ListEntry<T> list))
            {
                return false;
            }
            return list.Equals(this);
        }
        /// <summary>
        /// Provides the Has Code for this object. This implementation is here due to the code comments.
        /// </summary>
        /// <returns>The Hash Code for this object</returns>
        public override int GetHashCode()
        {
            // Matches Equals: entries with equal values hash alike even if their names differ.
            return null == _tValue ? 0 : _tValue.GetHashCode();
        }
        /// <summary>
        /// Compares the object ListEntry with this instance.
        /// </summary>
        /// <param name="other">The ListEntry to compare with this instance</param>
        /// <returns>True if equal, otherwise false.</returns>
        public bool Equals(ListEntry<T> other)
        {
            if (other == null)
            {
                return false;
            }
            // object.Equals handles a null value on either side, so two null-valued entries are
            // equal.
            return Equals(_tValue, other.Value);
        }
        #endregion
    }
}
