/*
 * The collection of message bar items. It also manages each item's lifetime and owner link. It
 * keeps a reference to its host so items can reach the host through their Owner. Items are owned
 * by the collection: removing or clearing disposes them.
 */
namespace WelmeLio.ApplicationCore.WPF.Control.MessageBar.Model
{
    using WelmeLio.ApplicationCore.WPF.Control.MessageBar.Interface;
    using WelmeLio.Core.MVVM.ViewModel;

    public class MessageBarItemCollection 
        : BoundCollection<MessageBarItemModel>
    {
        // Read Only
        private readonly IMessageBarHost _messageBarHost;

        public MessageBarItemCollection(IMessageBarHost messageBarHost)
            : base()
        {
            _messageBarHost = messageBarHost;
        }

        public IMessageBarHost MessageBar
        {
            get { return _messageBarHost; }
        }

        protected override void OnItemAdded(MessageBarItemModel tModelView)
        {
            // Setting Owner on add is what makes an item's MessageBar property usable.
            tModelView.Owner = this;
            base.OnItemAdded(tModelView);
        }

        protected override void OnItemRemoving(MessageBarItemModel tModelView)
        {
            // The item is disposed before its Owner is cleared. The base hook then runs the actual
            // removal.
            tModelView.Dispose();
            tModelView.Owner = null;

            base.OnItemRemoving(tModelView);
        }

        protected override void OnListClearing()
        {
            // Dispose all the items in the list then clear it out
            foreach (var item in this)
            {
                // Each item is disposed and detached before base.OnListClearing runs, because
                // after that the collection no longer enumerates them.
                item.Dispose();
                item.Owner = null;
            }

            base.OnListClearing();
        }
    }
}
