/*
 * Defines the lifecycle states of an asynchronous action and static tests that sort a state into
 * active, complete, successful, errored or terminated. Each instance starts in Queued through the
 * base constructor. Each nullable overload returns false for null and otherwise defers to its
 * non-nullable twin. Pending, Refresh, BufferComplete and Canceled satisfy none of these static
 * tests.
 */
using WelmeLio.Core.Architecture.Threading.Model;

namespace WelmeLio.Core.Architecture.AsyncWorker
{
    public class ActionState : SyncState<ActionState.Status>
    {
        #region Enumeration

        /// <summary>
        /// Declaration order fixes the numeric values (Queued 0, Preparing 1, Executing 2, Complete
        /// 3 and so on). Monitor compares states with &lt; and &gt;, so reordering or inserting
        /// members changes which states it treats as active or completed.
        /// </summary>
        public enum Status
        {
            Queued,
            Preparing,
            Executing,
            Complete,
            Abandoned,
            Error,
            Pending,
            Refresh,
            BufferComplete,
            Canceled,
            /// <summary>
            /// Running and Errored share the values of Executing and Error, so every switch and
            /// comparison treats each alias exactly like its original.
            /// </summary>
            Running = Executing,
            Errored = Error
        }

        #endregion

        #region Constructors

        public ActionState() : base(Status.Queued)
        {
        }

        #endregion

        #region Static methods

        public static bool IsActive(Status? state)
        {
            if (state.HasValue)
                return IsActive(state.Value);
            return false;
        }

        /// <summary>
        /// Only the three states before Complete count as active. The later states Pending,
        /// Refresh, BufferComplete and Canceled fall through and return false.
        /// </summary>
        public static bool IsActive(Status state)
        {
            switch (state)
            {
                case Status.Queued:
                case Status.Preparing:
                case Status.Executing:
                    return true;
            }

            return false;
        }

        public static bool IsComplete(Status? state)
        {
            if (state.HasValue)
                return IsComplete(state.Value);
            return false;
        }

        /// <summary>
        /// Abandoned counts as complete here and also as successful below, while Error counts as
        /// complete but not successful.
        /// </summary>
        public static bool IsComplete(Status state)
        {
            switch (state)
            {
                case Status.Complete:
                case Status.Abandoned:
                case Status.Error:
                    return true;
            }

            return false;
        }

        public static bool IsSucessful(Status? state)
        {
            if (state.HasValue)
                return IsSucessful(state.Value);
            return false;
        }

        public static bool IsSucessful(Status state)
        {
            switch (state)
            {
                case Status.Complete:
                case Status.Abandoned:
                    return true;
            }

            return false;
        }

        public static bool IsErrored(Status? state)
        {
            if (state.HasValue)
                return IsErrored(state.Value);
            return false;
        }

        public static bool IsErrored(Status state)
        {
            return (state == Status.Error);
        }

        public static bool IsTerminated(Status? state)
        {
            if (state.HasValue)
                return IsTerminated(state.Value);
            return false;
        }

        public static bool IsTerminated(Status state)
        {
            // Terminated means ended abnormally: Abandoned or Error only, so Canceled is not
            // included.
            return (state == Status.Abandoned || state == Status.Error);
        }

        #endregion
    }
}
