/*
 * An empty MsgInteractive subclass; its type alone identifies it as a message.
 */
using WelmeLio.ApplicationCore.WPF.Messages;

namespace WelmeLio.ApplicationCore.WPF.Areas.LicenseIssue.Messages
{
    public class MsgShowLicenseIssue : MsgInteractive
    {
    }
}
