using WelmeLio.Core.MVVM.Interface;

namespace WelmeLio.Core.WPFGUI.Areas.OpenLink.Messages
{
    /// <summary>
    /// Message used to request the open-link dialog. The requester fills Title, and the handler
    /// fills Link and Proceed.
    /// </summary>
    public class MsgShowOpenLink
    {
        public MsgShowOpenLink()
        {
        }

        /// <summary>
        /// [in] Dialog title
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// [out] Link that was specified.
        /// </summary>
        public string Link { get; set; }

        /// <summary>
        /// [out] True if the user wants to proceed otherwise false.
        /// </summary>
        public bool Proceed { get; set; }
    }
}
