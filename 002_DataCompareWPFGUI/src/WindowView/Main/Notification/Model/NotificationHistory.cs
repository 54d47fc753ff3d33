using WelmeLio.Core.MVVM.ViewModel;

namespace DataCompare.WPFGUI.WindowView.Main.Notification.Model
{
    /// <summary>
    /// The most recent messages, newest first, kept to a fixed number.
    /// </summary>
    public class NotificationHistory : BoundCollection<NotificationMessage>
    {
        private const int MaxCapacity = 20;

        /// <summary>
        /// Puts the message first and drops the oldest beyond the capacity.
        /// </summary>
        public void AddMessage(NotificationMessage message)
        {
            Insert(0, message);
            while (Count > MaxCapacity)
            {
                RemoveAt(Count - 1);
            }
        }
    }
}
