/*
 * Base class for message bar items, which links each item to the collection that contains it.
 */
namespace WelmeLio.ApplicationCore.WPF.Control.MessageBar.Model
{
    using WelmeLio.ApplicationCore.WPF.Control.MessageBar.Interface;
    using WelmeLio.Core.MVVM.EntityRelationship.Implimentation;

    public abstract class MessageBarItemModel : BaseViewModel
    {
        private MessageBarItemCollection _itemCollection;

        protected MessageBarItemModel()
        {
        }

        protected override void DisposeObject()
        {
            base.DisposeObject();
        }

        /// <summary>
        /// Set and cleared only by MessageBarItemCollection as items are added, removed or cleared.
        /// </summary>
        internal MessageBarItemCollection Owner
        {
            get { return _itemCollection; }
            set { _itemCollection = value; }
        }

        public IMessageBarHost MessageBar
        {
            // Valid only while the item is in a collection. With Owner null, this access throws
            // NullReferenceException.
            get { return _itemCollection.MessageBar; }
        }
    }
}
