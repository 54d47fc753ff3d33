/*
 * Gives the history popup a notification history, plus commands that copy the messages to the
 * clipboard or clear them. Each command is created on first access and is enabled only while the
 * history holds at least one message. Running either command first closes the popup by setting
 * IsOpen to false.
 */
using System.Text;
using System.Windows;
using System.Windows.Input;
using DataCompare.WPFGUI.WindowView.Main.Notification.Model;
using WelmeLio.ApplicationCore.WPF.Helper;
using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.Helper;

namespace DataCompare.WPFGUI.WindowView.Main.Control
{
    /// <summary>
    /// Binding model for the history popup
    /// </summary>
    public class Popup_MessageHistoryModel : NotificationObject
    {
        private RelayCommand _cmdCopyHistory;
        private RelayCommand _cmdClearHistory;

        public Popup_MessageHistoryModel(NotificationHistory rangeHistory)
        {
            History = rangeHistory;
        }

        public NotificationHistory History
        {
            get;
        }

        public bool HaveMessageHistory
        {
            // Read from the live count each time; this class raises no change notification for it.
            get { return History.Count > 0; }
        }

        private bool _isOpen;

        public bool IsOpen
        {
            get { return _isOpen; }
            set { SetAndNotify(ref _isOpen, value, nameof(IsOpen)); }
        }

        public ICommand CommandCopyHistory => _cmdCopyHistory ??
            (_cmdCopyHistory = new RelayCommand(ActionCopyHistory, CanCopyHistory));

        public ICommand CommandClearHistory => _cmdClearHistory ??
            (_cmdClearHistory = new RelayCommand(ActionClearHistory, CanClearHistory));

        private void ActionClearHistory(object objParams)
        {
            IsOpen = false;
            History.Clear();
        }

        private bool CanClearHistory(object objParams)
        {
            return History.Count > 0;
        }

        private void ActionCopyHistory(object objParams)
        {
            StringBuilder strBuilder = new StringBuilder();
            IsOpen = false;
            foreach (NotificationMessage message in History)
            {
                // A blank line separates each entry from the one before it, but none comes before
                // the first.
                if (strBuilder.Length > 0) strBuilder.AppendLine();
                // hh is the 12-hour hour, so a message created at 14:05:09 is written as 02:05:09.
                // The source name and the message text follow, each on its own line.
                strBuilder.AppendFormat("{0:hh:mm:ss}: ", message.Created);
                strBuilder.AppendLine(message.TypeSourceName);
                strBuilder.AppendLine(message.Message);
            }

            var dataObject = new DataObject();
            // With an empty history the data object still goes to the clipboard helper, with no
            // formats set. Otherwise the same string is stored as both Text and UnicodeText, with
            // auto-conversion allowed.
            if (strBuilder.Length > 0)
            {
                string strFinal = strBuilder.ToString();
                dataObject.SetData(DataFormats.Text, strFinal, true);
                dataObject.SetData(DataFormats.UnicodeText, strFinal, true);
            }

            ClipboardHelper.SetDataObjectSafe(dataObject, true);
        }

        private bool CanCopyHistory(object objParams)
        {
            return History.Count > 0;
        }
    }
}
