/*
 * Interactive message type with no members of its own, named for showing the About dialog.
 */
using WelmeLio.ApplicationCore.WPF.Messages;

namespace WelmeLio.ApplicationCore.WPF.Areas.About.Messages
{
    public class MsgShowAbout : MsgInteractive
    {

    }
}
