/*
 * Carries a request to confirm an action over a list of items; caption, message, items and the
 * Cancel option go in, and the answer comes back in Proceed and Cancelled.
 */
using System.Collections;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Constant;

namespace WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages
{
    public class MsgActionConfirmMultiple
    {
        public MsgActionConfirmMultiple()
        {
            IconType = MessageIconType.Question;
        }

        public MessageIconType IconType { get; set; }

        public string Name { get; set; }

        public string Message { get; set; }
        
        public IList Items { get; set; }
        
        public bool ShowCancel { get; set; }
       
        //Out Values
        public bool Proceed { get; set; }
       
        public bool Cancelled { get; set; }
    }
}
