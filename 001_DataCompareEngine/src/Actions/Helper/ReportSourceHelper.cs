/*
 * Starts and ends edit capture on a report source, but only when its Source is a Table. Otherwise
 * BeginCapture returns false and EndCapture returns null, so callers can tell from the false
 * result that no capture was started.
 */
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace DataCompare.Engine.Actions.Helper
{
    public static class ReportSourceHelper
    {
        public static bool BeginCapture(this IReportSource context)
        {
            if (context?.Source == null) return false;
            if (context.Source is Table source1)
            {
                source1.BeginCapture();
                return true;
            }

            return false;
        }

        public static IEditCapture EndCapture(this IReportSource context)
        {
            // A null context or a null source also gives null, the same result as a source that is
            // not a Table.
            if (context?.Source == null) return null;
            if (context.Source is Table source1)
            {
                return source1.EndCapture();
            }

            return null;
        }
    }
}
