using System;
using WelmeLio.Core.Collections.List.Simple;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Text.Extensions;

namespace WelmeLio.Core.Text.Helper
{
    /// <summary>
    /// A generic List Entry collection object.
    /// </summary>
    public class ListEntryCollection<TValue> : ObservableNotify<ListEntry<TValue>>
    {
        #region Members
        private readonly string _strNoEntryName;
        private Func<IEnumerable<ListEntry<TValue>>> _funcRefresh;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs an empty list entry...
        /// </summary>
        public ListEntryCollection()
            : this(null, null)
        {
        }
        /// <summary>
        /// Builds the list entry with "Not Selected" option.
        /// </summary>
        /// <param name="strNoEntryName">The "Not Selected" text</param>
        public ListEntryCollection(string strNoEntryName)
            : this(null, strNoEntryName)
        {
        }
        /// <summary>
        /// Builds the list entry with the entries provided in the funcRefresh call.
        /// </summary>
        /// <param name="funcRefresh">This function provides the entries that will shown, the ListEntryCollection of this type would have to to that</param>
        public ListEntryCollection(Func<IEnumerable<ListEntry<TValue>>> funcRefresh)
            : this(funcRefresh, null)
        {
        }
        /// <summary>
        /// Builds the list entry with "Not Selected" option and the entries provided in the funcRefresh call.
        /// </summary>
        /// <param name="funcRefresh">This function provides the entries that will shown, the ListEntryCollection of this type would have to to that</param>
        /// <param name="strNoEntryName">The "Not Selected" text</param>
        public ListEntryCollection(Func<IEnumerable<ListEntry<TValue>>> funcRefresh, string strNoEntryName)
        {
            // Null is allowed; CheckStandardContent may then replace it with the enum source.
            _funcRefresh = funcRefresh;
            _strNoEntryName = strNoEntryName;

            // Must follow the field assignments, since it reads _funcRefresh to decide whether to
            // supply the enum values.
            CheckStandardContent();
        }

        #endregion

        #region Properties
        public string NoEntryName => _strNoEntryName;
        #endregion

        public ListEntry<TValue> FindValue(TValue value)
        {
            // Compares by value only; real entries are preferred over the leading "not selected"
            // entry, which is returned only when no real entry carries the value.
            int placeholderCount = string.IsNullOrEmpty(_strNoEntryName) ? 0 : 1;
            return this.Skip(placeholderCount).Where(item => Equals(item.Value, value))
                .Concat(this.Take(placeholderCount).Where(item => Equals(item.Value, value)))
                .FirstOrDefault();
        }

        /// <summary>
        /// Will be called from the Clear function of the List. Will occur before and Add or Remove.
        /// </summary>
        protected override void RefreshContent()
        {
            // Rebuilding starts from empty, so repeated refreshes never duplicate entries.
            Clear();
            // First we are going to add the "Not Selected" option (if required)
            if (!string.IsNullOrEmpty(_strNoEntryName))
            {
                Add(new ListEntry<TValue> (_strNoEntryName));
            }

            if (_funcRefresh != null)
            {
                // The source is called on every refresh, so it should return fresh data each time.
                foreach (ListEntry<TValue> itemTemp in _funcRefresh())
                {
                    Add(itemTemp);
                }
            }
        }
        /// <summary>
        /// Internal function. Will just check whether there is no provided function for content refreshing.
        /// In this case, if the TValue is an "Enum", will check the content accordingly.
        /// </summary>
        private void CheckStandardContent()
        {
            // We are first going to check weather the general object type is an enum...
            if (_funcRefresh == null)
            {
                // For a non-enum TValue with no source, refreshing yields only the "not selected"
                // entry, if any.
                if(typeof(TValue).IsEnum)
                {
                    _funcRefresh = GetEnums;
                }
            }
        }
        private IEnumerable<ListEntry<TValue>> GetEnums()
        {
            foreach(TValue value in Enum<TValue>.GetValues())
            {
                yield return new ListEntry<TValue>(value);
            }
        }
    }
}
