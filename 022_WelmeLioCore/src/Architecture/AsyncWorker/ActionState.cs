using WelmeLio.Core.Threading.Model;

namespace WelmeLio.Core.Architecture.AsyncWorker
{

    /// <summary>
    ///     Defines the <see cref="ActionState" />
    /// </summary>
    public class ActionState : SyncState<ActionState.Status>
    {
        #region Constructors

        /// <summary>
        ///     Initialises a new instance of the <see cref="ActionState" /> class.
        /// </summary>
        public ActionState()
            : base(Status.Queued)
        {
        }

        #endregion

        #region Types

        /// <summary>
        ///     Defines the Status
        /// </summary>
        public enum Status
        {
            /// <summary>
            /// The order matters: SetStateElevate only moves forward through these values, so
            /// Queued to Executing to Complete is allowed but a final state cannot go back to
            /// Executing.
            /// </summary>
            Queued,
            Executing,
            Complete,
            /// <summary>
            /// Abandoned and Error rank above Complete, so either can still replace Complete
            /// through SetStateElevate.
            /// </summary>
            Abandoned,
            Error
        }

        #endregion
    }

}
