/*
 * Pairs a left column with a right column and a key flag for the column mapping list. Each
 * property change raises its notification and then tells the owning collection, which counts the
 * change and refreshes that row. Replacing either column rechecks the key flag, so a pair that
 * loses a side stops being a key.
 */
using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;

namespace DataCompare.WPFGUI.ViewControl.ColumnSelectMap.Model
{
    public class ColumnMapItem : NotificationObject
    {
        /// <summary>
        /// Set and cleared by the collection as the item is added or removed, so a detached item
        /// notifies nobody.
        /// </summary>
        private ColumnMapItemCollection _owner;
        private Column _leftColumn = null;
        private Column _rightColumn = null;
        private bool _isKey = false;

        public ColumnMapItem()
        {
        }

        public Column LeftColumn
        {
            get { return _leftColumn; }
            set
            {
                // Owner and key handling run only when the value actually changed.
                if (SetAndNotify(ref _leftColumn, value))
                {
                    _owner?._ColumnMapChanged(this);
                    // Runs after the owner is notified, so clearing the key adds a second
                    // notification of its own.
                    _CheckKey();
                }
            }
        }

        public Column RightColumn
        {
            get { return _rightColumn; }
            set
            {
                if (SetAndNotify(ref _rightColumn, value))
                {
                    _owner?._ColumnMapChanged(this);
                    _CheckKey();
                }
            }
        }

        public InvertableBool IsKey
        {
            get { return _isKey; }
            set
            {
                if (SetAndNotify(ref _isKey, value))
                {
                    _owner?._ColumnMapChanged(this);
                }
            }
        }

        public ColumnMapItemCollection Owner
        {
            get { return _owner; }
            internal set { _owner = value; }
        }

        internal void FireChanged()
        {
        }

        /// <summary>
        /// Can only clear the flag: a pair already marked as key stays one only while both columns
        /// are set, and an unkeyed pair is never promoted.
        /// </summary>
        private void _CheckKey()
        {
            if (!_isKey)
            {
                return;
            }
            IsKey = (_leftColumn != null) && (_rightColumn != null);
        }
    }
}
