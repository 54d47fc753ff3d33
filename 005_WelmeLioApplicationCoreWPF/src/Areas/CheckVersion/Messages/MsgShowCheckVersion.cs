/*
 * Empty mediator message that asks for the version-check dialog to be shown.
 */
using WelmeLio.ApplicationCore.WPF.ViewModel;
using System.Windows;
using WelmeLio.ApplicationCore.WPF.Messages;

namespace WelmeLio.ApplicationCore.WPF.Areas.CheckVersion.Messages
{
    public class MsgShowCheckVersion : MsgInteractive
    {
    }
}
