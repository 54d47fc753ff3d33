using System.Runtime.InteropServices;
using WelmeLio.Windows.COMWrapper.Outlook.Constant;

namespace WelmeLio.Windows.COMWrapper.Outlook.Common
{
    /// <summary>
    /// Declared as IDispatch like the other Outlook interops; members keep the host's names.
    /// </summary>
    [ComImport]
    [Guid("00063034-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    internal interface MailItem
    {
        string To { get; set; }

        string CC { get; set; }

        string BCC { get; set; }

        string Subject { get; set; }

        string Body { get; set; }

        string HTMLBody { get; set; }

        OlBodyFormat BodyFormat { get; set; }

        Account SendUsingAccount { get; set; }

        /// <summary>
        /// Returned as a bare dispatch object; SetProperty is called on it late-bound.
        /// </summary>
        object PropertyAccessor { get; }

        void Send();
    }
}
