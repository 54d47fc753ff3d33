/*
 * Declares an interface adding nothing beyond IDisposable, so implementers provide only Dispose.
 */
namespace DataStream.WPFGUI.WindowView.Main.Notification.Interface
{
    public interface IMessageBarItem : System.IDisposable
    {
    }
}
