/*
 * Mediator message that asks for the network-check dialog to be shown, carrying a ManualStart flag
 * that is false unless the two-argument form of construction passes true.
 */
using WelmeLio.ApplicationCore.WPF.ViewModel;
using System.Windows;
using WelmeLio.ApplicationCore.WPF.Messages;

namespace WelmeLio.ApplicationCore.WPF.Areas.CheckNetwork.Messages 
{
    public class MsgShowCheckNetwork : MsgInteractive
    {
        public MsgShowCheckNetwork()
        {
            ManualStart = false;
        }

        public MsgShowCheckNetwork(bool manualStart)
        {
            ManualStart = manualStart;
        }

        public bool ManualStart { get; }
    }
}
