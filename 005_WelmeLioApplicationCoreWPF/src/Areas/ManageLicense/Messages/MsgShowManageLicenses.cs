/*
 * An empty MsgInteractive subclass; its type alone identifies it as a message.
 */
using WelmeLio.ApplicationCore.WPF.Messages;

namespace WelmeLio.ApplicationCore.WPF.Areas.ManageLicense.Messages
{
    public class MsgShowManageLicenses : MsgInteractive
    {
    }
}
