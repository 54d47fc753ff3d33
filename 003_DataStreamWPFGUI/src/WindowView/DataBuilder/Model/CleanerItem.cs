/*
 * Wraps one cleaner reference and its open handle as a bindable list item that can be disposed. It
 * records the handle's TotalChangeCount as a version number, so callers can spot later edits
 * through HasVersionChanged and set a new baseline with SnapShotVersion. The target flag works
 * together with the owning CleanerItemCollection. Setting it to true clears the flag on the other
 * items and raises the collection's change count. Dispose releases the handle and detaches the
 * item from its owner.
 */
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.WPFGUI.Model;
using DataStream.Engine.Job.CleanerManagement;
using WelmeLio.Core.Common;
using System;

namespace DataStream.WPFGUI.WindowView.DataBuilder.Model
{
    public class CleanerItem : NotificationObject, IDisposable
    {
        private CleanerItemCollection _owner;
        private readonly CleanerReference _cleanerReference;
        private OpenCleanerHandle _cleanerHandle;
        private readonly bool _isEditing;
        private bool _isTarget;

        /// <summary>
        /// -1 means "no handle". SnapShotVersion also stores it once the handle has been disposed.
        /// </summary>
        private int _cleanerVersion = -1;

        public CleanerItem(CleanerReference cleanerReference, OpenCleanerHandle cleanerHandle, bool isEditing)
        {
            this._cleanerReference = cleanerReference;
            this._cleanerHandle = cleanerHandle;
            this._isEditing = isEditing;
            // The handle must not be null here, because its change count is read at once to set
            // the starting version.
            _cleanerVersion = _cleanerHandle.TotalChangeCount;
        }

        public void Dispose()
        {
            if (_cleanerHandle != null)
            {
                _cleanerHandle.Dispose();
                _cleanerHandle = null;
            }

            _owner = null;
        }

        public CleanerReference Reference => _cleanerReference;

        public OpenCleanerHandle CleanerHandle => _cleanerHandle;

        public bool IsEditing => _isEditing;

        public CleanerItemCollection Owner
        {
            get => _owner;
            internal set => _owner = value;
        }

        public bool IsTarget
        {
            get => _isTarget;
            // The public setter only accepts true and ignores false. An item therefore loses
            // target state only when another item becomes target through the collection.
            set
            {
                if (value)
                    _IsTarget = true;
            }
        }

        internal bool _IsTarget
        {
            get => _isTarget;
            set
            {
                // Only a real change goes on. Becoming target makes the owner clear every other
                // item, and any change at all adds one to the owner's change count.
                if (this.SetAndNotify(ref _isTarget, value, nameof(IsTarget)))
                {
                    if (_isTarget)
                        _owner?._CheckTarget(this);
                    _owner?._IncChangeCount();
                }
            }
        }

        public DataCleanRules DataCleaner => _cleanerHandle?.DataCleaner;

        /// <summary>
        /// Compares the stored version with the handle's current count. With reset true the
        /// snapshot is then updated, so a second call returns false until the cleaner changes
        /// again. After Dispose it always returns false.
        /// </summary>
        public bool HasVersionChanged(bool reset)
        {
            var b = false;

            if (_cleanerHandle != null)
                b = _cleanerVersion != _cleanerHandle.TotalChangeCount;

            if (reset)
                SnapShotVersion();

            return b;
        }

        public int SnapShotVersion()
        {
            if (_cleanerHandle == null)
                _cleanerVersion = -1;
            else
                _cleanerVersion = _cleanerHandle.TotalChangeCount;
            return _cleanerVersion;
        }


    }
}
