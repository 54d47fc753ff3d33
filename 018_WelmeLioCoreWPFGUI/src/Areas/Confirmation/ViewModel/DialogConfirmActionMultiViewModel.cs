/*
 * Holds the state the multi-item confirmation dialog binds to: icon kind, message, item list and
 * Cancel visibility, each raising a change notification through SetAndNotify. It also holds a
 * Cancelled flag that the dialog's code-behind sets when it closes without "Yes" or "No".
 */
using System.Collections;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.EntityRelationship.Implimentation;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Constant;

namespace WelmeLio.Core.WPFGUI.Areas.Confirmation.ViewModel
{
    public class DialogConfirmActionMultiViewModel : BaseViewModel
    {
        private string _strMessage;
        private IList _listActionItems;
        private bool _bShowCancel;
        private bool _bCancelled;
        /// <summary>
        /// Starts as Question, the same default as the confirmation request messages.
        /// </summary>
        private MessageIconType _iconType = MessageIconType.Question;


        public DialogConfirmActionMultiViewModel()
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

        public IList ActionItems
        {
            get { return _listActionItems; }
            set
            {
                SetAndNotify(ref _listActionItems, value, Properties.ActionItems);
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
        /// Set without change notification, so bindings to it do not update; the dialog code-behind
        /// writes it on the cancel path.
        /// </summary>
        public bool Cancelled
        {
            get { return _bCancelled; }
            set { _bCancelled = value; }
        }
    }
}
