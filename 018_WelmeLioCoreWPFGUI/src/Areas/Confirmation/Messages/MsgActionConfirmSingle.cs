/*
 * Carries a request to confirm one action, with Question as the default icon; Proceed and
 * Cancelled hold the answer after the dialog.
 */
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Constant;

namespace WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages
{
    public class MsgActionConfirmSingle
    {
        public MsgActionConfirmSingle()
        {
            IconType = MessageIconType.Question;
        }

        public MessageIconType IconType { get; set; }

        public string Name { get; set; }

        public string Message { get; set; }
       
        public bool ShowCancel { get; set; }
        
        //Out Values
        public bool Proceed { get; set; }
       
        public bool Cancelled { get; set; }
    }
}
