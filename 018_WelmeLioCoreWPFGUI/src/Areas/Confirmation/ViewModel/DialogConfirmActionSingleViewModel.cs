/*
 * Holds what the single-action confirmation dialog binds to: icon kind, message and Cancel
 * visibility, each notified through SetAndNotify. It also holds a Cancelled flag that the
 * code-behind sets when closing without "Yes" or "No".
 */
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.EntityRelationship.Implimentation;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Constant;

namespace WelmeLio.Core.WPFGUI.Areas.Confirmation.ViewModel
{
    public class DialogConfirmActionSingleViewModel : BaseViewModel
    {
        private string _strMessage;
        private bool _bShowCancel;
        private bool _bCancelled;
        private MessageIconType _iconType = MessageIconType.Question;


        public DialogConfirmActionSingleViewModel()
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

        public bool ShowCancel
        {
            get { return _bShowCancel; }
            set
            {
                SetAndNotify(ref _bShowCancel, value, Properties.ShowCancel);
            }
        }

        /// <summary>
        /// Raises no change notification. It is written directly by the dialog's default close
        /// branch.
        /// </summary>
        public bool Cancelled
        {
            get { return _bCancelled; }
            set { _bCancelled = value; }
        }
    }
}
