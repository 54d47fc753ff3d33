using WelmeLio.Windows.COMWrapper.Outlook.Common;
using WelmeLio.Windows.COMWrapper.Outlook.Constant;
using WelmeLio.Windows.COMWrapper.Shared;

namespace WelmeLio.Windows.COMWrapper.Outlook
{
    /// <summary>
    ///     Thin wrapper around the Outlook MailItem object.
    /// </summary>
    public class OutlookMailItem : ComObject
    {
        public OutlookMailItem(object com) : base(com)
        {
        }

        private MailItem _item => (MailItem)CObject;

        public string To
        {
            get => Binder.To;
            set => Binder.To = value;
        }

        public string CC
        {
            get => Binder.CC;
            set => Binder.CC = value;
        }

        public string BCC
        {
            get => Binder.BCC;
            set => Binder.BCC = value;
        }

        public string Subject
        {
            get => Binder.Subject;
            set => Binder.Subject = value;
        }

        public string Body
        {
            get => Binder.Body;
            set => Binder.Body = value;
        }

        public string HTMLBody
        {
            get => Binder.HTMLBody;
            set => Binder.HTMLBody = value;
        }

        public OlBodyFormat BodyFormat
        {
            // Outlook COM property returns an integer constant; cast to our enum so callers
            // see a typed constant rather than a raw int.
            get => (OlBodyFormat)Binder.BodyFormat;
            // Stored back as the raw integer the COM property expects.
            set => Binder.BodyFormat = (int)value;
        }

        public void UseAccount(OutlookAccount account)
        {
            // A null account is ignored, so the item keeps whatever sending account it already
            // had.
            if (account == null) return;
            Binder.SendUsingAccount = account.Native;
        }

        public void Send() => Binder.Send();

        /// <summary>
        ///     Sets the email body as HTML if provided; otherwise as plain text.
        ///     Also sets PR_BODY (PropTag http://schemas.microsoft.com/mapi/proptag/0x1000001F)
        ///     when an HTML body is present so clients that don't render HTML still get text.
        /// </summary>
        public void SetBodies(string plain, string html)
        {
            // HTML wins whenever it is non-empty; plain text then only becomes the fallback, and
            // is dropped entirely when it is also empty.
            if (!string.IsNullOrEmpty(html))
            {
                Binder.BodyFormat = 2;
                Binder.HTMLBody = html;
                if (!string.IsNullOrEmpty(plain))
                {
                    // Writes the plain text straight to the MAPI body property so non-HTML readers
                    // still get text; any failure is swallowed, leaving the HTML body in place.
                    try { Binder.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x1000001F", plain); } catch { }
                    // Set again after the property write so the item stays in HTML format.
                    Binder.BodyFormat = 2; // reassert HTML preference
                }
            }
            else
            {
                // Plain-text path: a null plain value becomes an empty body rather than being
                // passed to COM.
                Binder.BodyFormat = 1;
                Binder.Body = plain ?? string.Empty;
            }
        }
    }
}
