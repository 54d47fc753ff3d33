using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Core.WPFGUI.Areas.Background.Messages
{
    /// <summary>
    /// Is a message to track a task.
    /// </summary>
    public class MsgTrackTask: IParameter
    {
        /// <summary>
        /// Gets or sets the mediation mask.
        /// </summary>
        public string MediationMask { get; set; }

        /// <summary>
        /// Gets or sets the tracker.
        /// </summary>
        public ITracker Tracker { get; set; }
    }
}
