/*
 * Empty message type; receiving it is itself the whole signal.
 */
namespace DataStream.WPFGUI.Messages
{
    public class MsgSourceJobChanged
    {
    }
}
