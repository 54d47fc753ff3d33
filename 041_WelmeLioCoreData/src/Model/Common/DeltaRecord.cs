/*
 * Holds a fixed snapshot of the last-modified and last-deleted times, either both empty or copied
 * from a DeltaMonitor at construction, and renders them as a short text.
 */
using System;
using System.Linq;
using System.Text;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;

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
        /// The values are read once here; later changes to the monitor are not seen by this record.
        /// </summary>
        public DeltaRecord(DeltaMonitor deltaMonitorCopy)
        {
            _dateTimeModified = deltaMonitorCopy.LastModified;
            _dateTimeDeleted = deltaMonitorCopy.LastDeleted;
        }

        public DateTime? LastModified => _dateTimeModified;

        public DateTime? LastDeleted => _dateTimeDeleted;

        /// <summary>
        /// Yields "M:-, D:-" when both are empty; a set value is appended in the current culture's
        /// default DateTime format.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sbTemp = new StringBuilder();
            sbTemp.Append("M:");
            if (_dateTimeModified is null)
            {
                sbTemp.Append("-");
            }
            else
            {
                sbTemp.Append(_dateTimeModified.Value);
            }
            sbTemp.Append(", D:");
            if (_dateTimeDeleted is null)
            {
                sbTemp.Append("-");
            }
            else
            {
                sbTemp.Append(_dateTimeDeleted.Value);
            }
            return sbTemp.ToString();
        }
    }

}
