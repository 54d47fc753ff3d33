/*
 * Carries the index and item of a node change to event handlers, in a plain form and in a form
 * with a Cancel flag that handlers can set. Both forms fix the index and item at construction, and
 * the item-only constructors store -1 as the index.
 */
namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Events
{
    public class NodeChangeEventEventArgs<T>
    {
        private readonly int _intIndex;

        private readonly T _tItem;

        public NodeChangeEventEventArgs(int intIndex, T tItem)
        {
            _intIndex = intIndex;
            _tItem = tItem;
        }

        public NodeChangeEventEventArgs(T tItem)
        {
            // -1 marks that the caller gave no position for the item.
            _intIndex = -1;
            _tItem = tItem;
        }

        public int Index
        {
            get
            {
                return _intIndex;
            }
        }

        public T Item
        {
            get
            {
                return _tItem;
            }
        }
    }

    public class NodeChangeEventCancellableEventArgs<T>
    {
        private readonly int _intIndex;

        private readonly T _tItem;

        private bool _bCancel;

        public NodeChangeEventCancellableEventArgs(int intIndex, T tItem)
        {
            _intIndex = intIndex;
            _tItem = tItem;
        }

        public NodeChangeEventCancellableEventArgs(T tItem)
        {
            // -1 marks that the caller gave no position for the item.
            _intIndex = -1;
            _tItem = tItem;
        }

        public int Index
        {
            get
            {
                return _intIndex;
            }
        }

        public T Item
        {
            get
            {
                return _tItem;
            }
        }

        public bool Cancel
        {
            get
            {
                return _bCancel;
            }
            set
            {
                // Cancel only moves from false to true: once set, the guard skips every later
                // write, so one handler cannot undo another's cancel. Setting true and then false
                // leaves it true.
                if ((value != _bCancel) && (!_bCancel))
                {
                    _bCancel = value;
                }
            }
        }
    }
}
