/*
 * Message type whose only content is a settable Open flag.
 */
namespace DataStream.WPFGUI.Messages
{
    public class MsgShowDataDesigner
    {
        public bool Open { get; set; }
    }
}
