/*
 * Read-only snapshot of a DeltaMonitor's modified and deleted times. As an IChangeTrack it can
 * seed a new monitor or be passed to FetchChange, and its ToString output matches the monitor's.
 */
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using System;
using System.Text;

namespace WelmeLio.Core.Data.Model.Common
{
    public class DeltaRecord : IChangeTrack
    {
        private readonly DateTime? _dateTimeModified;
        private readonly DateTime? _dateTimeDeleted;

        public DeltaRecord()
        {
            _dateTimeModified = null;
            _dateTimeDeleted = null;
        }
        /// <summary>
        /// The monitor is read without a null check, so it must not be null; DeltaMonitor's copying
        /// constructor, by contrast, accepts a null record.
        /// </summary>
        public DeltaRecord(DeltaMonitor deltaMonitorCopy)
        {
            _dateTimeModified = deltaMonitorCopy.LastModified;
            _dateTimeDeleted = deltaMonitorCopy.LastDeleted;
        }

        public DateTime? LastModified => _dateTimeModified;
        public DateTime? LastDeleted => _dateTimeDeleted;

        public override string ToString()
        {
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
