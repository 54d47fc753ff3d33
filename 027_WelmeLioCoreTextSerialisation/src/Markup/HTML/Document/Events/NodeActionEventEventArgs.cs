/*
 * Immutable wrapper that carries one item of type T, set at construction and read back through
 * Item.
 */
namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Events
{
    public class NodeActionEventEventArgs<T>
    {
        private readonly T _tItem;
        public NodeActionEventEventArgs(T tItem)
        {
            _tItem = tItem;
        }

        public T Item { get { return _tItem; } }
    }
}
