/*
 * Accumulates the newest modified time and the newest deleted time seen across tracked items, and
 * classifies how another change record differs from what it holds. CheckModified and CheckDeleted
 * only move a held time forward, or set it when none is held, so items can be fed in any order.
 * FetchChange compares the held pair with an IChangeTrack and answers None, Clear, Load or Update.
 * DeltaRecord snapshots the pair, and the copying constructor restores it from such a snapshot.
 */
using WelmeLio.Core.Data.Model.Extensions;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using System;
using System.Collections.Generic;
using System.Text;

namespace WelmeLio.Core.Data.Model.Common
{
    public class DeltaMonitor : IChangeTrack
    {
        private DateTime? _dateTimeModified;
        private DateTime? _dateTimeDeleted;

        public DeltaMonitor()
        {
            Reset();
        }
        /// <summary>
        /// A null snapshot starts empty, the same as the parameterless constructor.
        /// </summary>
        public DeltaMonitor(DeltaRecord deltaRecordCopy)
        {
            if (deltaRecordCopy == null)
            {
                Reset();
            }
            else
            {
                _dateTimeModified = deltaRecordCopy.LastModified;
                _dateTimeDeleted = deltaRecordCopy.LastDeleted;
            }
        }

        public DateTime? LastModified => _dateTimeModified;
        public DateTime? LastDeleted => _dateTimeDeleted;

        /// <summary>
        /// A null changeTrack is accepted, since IsNullOrEmpty treats null as empty. The first two
        /// branches reset the held times and the last two keep them. No branch copies the input's
        /// times in.
        /// </summary>
        public DeltaChange FetchChange(IChangeTrack changeTrack)
        {
            DeltaChange change;

            // Empty input means everything is gone: Clear if times were held, otherwise None. The
            // state is then reset.
            if (changeTrack.IsNullOrEmpty())
            {
                change = this.IsNullOrEmpty() ? DeltaChange.None : DeltaChange.Clear;
                Reset();
            }
            else if (this.IsNullOrEmpty())
            {
                // The input has times but nothing is held, so the result is Load.
                change = DeltaChange.Load;
                Reset();
            }
            else if (changeTrack.LastModified != this.LastModified || changeTrack.LastDeleted != this.LastDeleted)
            {
                // Nullable comparison: a time held on one side but null on the other counts as a
                // difference, so the result is Update.
                change = DeltaChange.Update;
            }
            else
            {
                change = DeltaChange.None;
            }

            return change;
        }
        public void CheckModified(ITrackItem trackItem)
        {
            // Lifted > is false when either side is null, so the explicit null test is what lets
            // the first value be stored. An older date never replaces a newer one.
            if ((trackItem.DateModified > _dateTimeModified) || (_dateTimeModified == null))
            {
                _dateTimeModified = trackItem.DateModified;
            }
        }
        public void CheckModified(IEnumerable<DateTime?> dateTimes)
        {
            foreach (DateTime? dateTime in dateTimes)
            {
                // Nulls are skipped, so they never clear a held time. Example: held null, input
                // [10:00, null, 09:00] gives 10:00.
                if (dateTime != null)
                {
                    if ((dateTime > _dateTimeModified) || (_dateTimeModified == null))
                    {
                        _dateTimeModified = dateTime.Value;
                    }
                }
            }
        }
        public void CheckDeleted(DateTime? dateTime)
        {
            if ((dateTime > _dateTimeDeleted) || (_dateTimeDeleted == null))
            {
                _dateTimeDeleted = dateTime;
            }
        }
        public void CheckDeleted(ITrackDeleteItem trackItem)
        {
            if ((trackItem.DateDeleted > _dateTimeDeleted) || (_dateTimeDeleted == null))
            {
                _dateTimeDeleted = trackItem.DateDeleted;
            }
        }
        private void Reset()
        {
            _dateTimeModified = null;
            _dateTimeDeleted = null;
        }

        public override string ToString()
        {
            // Output has the form "M:<time>, D:<time>", with "-" for an absent time and DateTime's
            // default text otherwise.
            StringBuilder sbString = new StringBuilder();

            sbString.Append("M:");
            if (_dateTimeModified == null)
            {
                sbString.Append("-");
            }
            else
            {
                sbString.Append(_dateTimeModified.Value);
            }
            sbString.Append(", D:");
            if (_dateTimeDeleted == null)
            {
                sbString.Append("-");
            }
            else
            {
                sbString.Append(_dateTimeDeleted.Value);
            }

            return sbString.ToString();
        }
    }
}
