/*
 * Defines the kinds of view state change and the handler signature, which receives the registry
 * service as sender.
 */
using WelmeLio.Core.WPFGUI.Interfaces;

namespace WelmeLio.Core.WPFGUI.Events {
    public enum StateChange {
        Added,
        Removeing,
        Removed
    }
    public delegate void ViewStateEventDelegate(IViewModelRegisteryService sender, ViewStateEventEventArgs args);
}
