/*
 * Carries a plain message to show: caption, text, and an icon kind that defaults to Information.
 */
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Constant;

namespace WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages
{
    public class MsgShowMessage
    {
        public MsgShowMessage()
        {
            IconType = MessageIconType.Information;
        }

        public MessageIconType IconType { get; set; }

        public string Name { get; set; }

        public string Message { get; set; }
    }
}
