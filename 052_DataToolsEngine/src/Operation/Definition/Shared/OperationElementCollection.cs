/*
 * Keeps the elements of one list inside an operation and reports each change twice:
 * CollectionChanged for list views, and OperationChange on the owning operation under the
 * collection's name. Each element added gets this collection as its container, so its own value
 * changes reach the same operation through GetOperation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.Collections.Constant;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;
using DataTools.Engine.Operation.Events;

namespace DataTools.Engine.Operation.Definition.Shared
{
    /// <summary>
    /// An observable list of operation elements; each change is reported to the owning operation
    /// under the collection's name.
    /// </summary>
    public class OperationElementCollection<T> : IObservableCollectionIndexed<T>, IOperationContainer
        where T : OperationElement
    {
        private readonly List<T> _items = new List<T>();
        private readonly Func<OperationDefinition_Base> _owner;
        private readonly string _name;

        public OperationElementCollection(OperationDefinition_Base owner, string name)
        {
            // The owner is fixed once here. The element form below looks it up on each call, so a
            // list inside an element follows that element to whichever operation holds it.
            _owner = () => owner;
            _name = name;
        }

        /// <summary>
        /// A list inside an element reports to whichever operation holds that element.
        /// </summary>
        public OperationElementCollection(OperationElement ownerElement, string name)
        {
            _owner = ownerElement.GetOperation;
            _name = name;
        }

        public event CollectionChangeEventIndexedDelegate<T> CollectionChanged;

        public int Count => _items.Count;

        public T this[int index] => _items[index];

        /// <summary>
        /// This can be null when the owning element is not yet in an operation. OnChanged then
        /// raises only CollectionChanged.
        /// </summary>
        public OperationDefinition_Base GetOperation() => _owner();

        public void Add(T item) => Insert(_items.Count, item);

        public void Insert(int index, T item)
        {
            item.SetContainer(this);
            _items.Insert(index, item);
            OnChanged(CollectionChangeAction.Added, index);
        }

        public int IndexOf(object item) => item is T tItem ? _items.IndexOf(tItem) : -1;

        public void RemoveAt(int index)
        {
            // A removed element loses its container, so its later changes no longer reach the
            // operation.
            _items[index].SetContainer(null);
            _items.RemoveAt(index);
            OnChanged(CollectionChangeAction.Removed, index);
        }

        /// <summary>
        /// Replaces the whole content with one reset notice.
        /// </summary>
        public void Load(IEnumerable<T> items)
        {
            // Reseting goes only to CollectionChanged, before anything is cleared, so listeners
            // can let go of the old items. The operation is told once, by the Reset at the end,
            // and not once per item.
            OnChanged(CollectionChangeAction.Reseting, -1);
            foreach (T item in _items)
                item.SetContainer(null);
            _items.Clear();
            foreach (T item in items)
            {
                item.SetContainer(this);
                _items.Add(item);
            }
            OnChanged(CollectionChangeAction.Reset, -1);
        }

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();

        private void OnChanged(CollectionChangeAction action, int index)
        {
            CollectionChanged?.Invoke(this, new CollectionChangeEventIndexedEventArgs<T>(action, index));
            if (action != CollectionChangeAction.Reseting)
                _owner()?.RaiseOperationChange(OperationChangeAction.CollectionChanged, this, _name);
        }
    }
}
