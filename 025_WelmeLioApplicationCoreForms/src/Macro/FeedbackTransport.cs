/*
 * Builds an error post from the current license, the local machine ID, the running product
 * version, the user's reply email and notes, and an error report, then sends it as an XML call to
 * the license's PostError web address and returns the typed response. All work happens in one
 * static method with no shared state.
 */
namespace WelmeLio.ApplicationCore.Forms.Macro {
    using WelmeLio.ApplicationCore.Common;
    using WelmeLio.ApplicationCore.Common.ErrorHandlers;
    using WelmeLio.ApplicationCore.Common.Local;
    using WelmeLio.ApplicationCore.Common.Product;
    using WelmeLio.Core.Encrypt;
    using WelmeLio.Core.WEB.Direct.Resource;
    using WelmeLio.Product.Descriptor.OnlineV1;
    public class FeedbackTransport {
        public static ErrorResponse PostError(License licCurrent, ErrorReport errorReport, string strReplyEmail, string strAdditionalInfo) {
            XmlCall xmlcXmlCall = null;
            ErrorPost epErrorPost = new ErrorPost();
            epErrorPost.MachineID = MachineID.Local.ID;
            epErrorPost.ProductCode = licCurrent.ProductCode;
            epErrorPost.LicenseID = licCurrent.ID.ToString();
            epErrorPost.CurrentVersion = ExecutionContextCommon.Current.ProductVersion;
            epErrorPost.Type = "Error";
            epErrorPost.Email = strReplyEmail;
            epErrorPost.AdditionalInfo = strAdditionalInfo;
            // The ID hashes the stack trace, or the message when the trace is null or empty, so
            // repeats of one failure hash alike.
            epErrorPost.ErrorID = Identifier.CreateMD5Hash(string.IsNullOrEmpty(errorReport.Error.StackTrace) ? errorReport.Error.Message : errorReport.Error.StackTrace, false);
            epErrorPost.Report = errorReport.EncodedReport;
            ErrorResponse erResponse;
            // The form context's secure-connection setting is passed to the license when it builds
            // the call's URL.
            string strFUID = licCurrent.MakeProductWEBCallURL("PostError", ExecutionContextForm.Current.SecureConnection);
            xmlcXmlCall = new XmlCall(5000);
            erResponse = xmlcXmlCall.Execute<ErrorPost, ErrorResponse>(strFUID, epErrorPost);
            return erResponse;
        }
    }
}
