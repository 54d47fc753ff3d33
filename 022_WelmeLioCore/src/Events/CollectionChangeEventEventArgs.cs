/*
 * Pairs a System.ComponentModel CollectionChangeAction with the item it concerns; both values are
 * set once by the constructor and then exposed only through read-only properties.
 */
using System.ComponentModel;

namespace WelmeLio.Core.Events
{
    public class CollectionChangeEventEventArgs<T>
    {
        private readonly CollectionChangeAction _collectionChangeAction;

        private readonly T _tItem;

        public CollectionChangeEventEventArgs(CollectionChangeAction collectionChangeAction, T tItem)
        {
            _collectionChangeAction = collectionChangeAction;
            _tItem = tItem;
        }

        public CollectionChangeAction ChangeAction
        {
            get { return _collectionChangeAction; }
        }

        public T Item
        {
            get { return _tItem; }
        }
    }
}
