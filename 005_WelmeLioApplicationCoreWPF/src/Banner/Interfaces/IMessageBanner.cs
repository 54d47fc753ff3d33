/*
 * Contract for a banner that holds a settable text message.
 */
namespace WelmeLio.ApplicationCore.WPF.Banner.Interfaces
{
    public interface IMessageBanner
    {
        string LiteMessage { get; set; }
    }
}
