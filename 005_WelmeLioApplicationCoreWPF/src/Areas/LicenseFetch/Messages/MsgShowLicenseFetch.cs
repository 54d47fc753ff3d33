namespace WelmeLio.ApplicationCore.WPF.Areas.LicenseFetch.Messages {
    /// <summary>Message to do a license refresh display.</summary>
    public class MsgShowLicenseFetch {
        /// <summary>
        /// Carries no data; the message type alone asks for the dialog.
        /// </summary>
        public MsgShowLicenseFetch() {
        }
    }
}
