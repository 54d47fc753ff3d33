/*
 * Holds the icon kind and message shown by the message dialog, each raising a change notification
 * through SetAndNotify; the icon defaults to Information.
 */
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.EntityRelationship.Implimentation;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Constant;

namespace WelmeLio.Core.WPFGUI.Areas.Confirmation.ViewModel
{
    public class DialogShowMessageViewModel : BaseViewModel
    {
        private string _strMessage;
        private MessageIconType _iconType = MessageIconType.Information;


        public DialogShowMessageViewModel()
        {
        }

        public MessageIconType IconType
        {
            get { return _iconType; }
            set { SetAndNotify(ref _iconType, value, Properties.IconType); }
        }

        public string Message
        {
            get { return _strMessage; }
            set
            {
                SetAndNotify(ref _strMessage, value, Properties.Message);
            }
        }
    }
}
