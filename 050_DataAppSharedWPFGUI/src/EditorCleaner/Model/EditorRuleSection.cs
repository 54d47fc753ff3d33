using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reflection;

namespace DataApp.Shared.WPFGUI.EditorCleaner.Model
{
    /// <summary>
    /// A setting of a rule shown as a grid of its own: an object as one row, or a list whose rows
    /// can be added and deleted. A list of plain values (column names, positions) has a ListValue
    /// row for each, so a cell can edit it; the rows are written back to the rule's list.
    /// </summary>
    public class EditorRuleSection
    {
        private readonly IList _list;
        private readonly PropertyInfo _rowValue;

        public EditorRuleSection(string name, object settings)
        {
            Name = name;
            Items = new[] { settings };
        }

        public EditorRuleSection(string name, IList list, Action edited)
        {
            Name = name;
            IsList = true;
            _list = list;
            Type itemType = list.GetType().GetGenericArguments()[0];
            Type rowType = EditorRuleModel.IsPlain(itemType) ? typeof(ListValue<>).MakeGenericType(itemType) : itemType;
            _rowValue = rowType == itemType ? null : rowType.GetProperty(nameof(ListValue<int>.Value));
            Items = (IList)Activator.CreateInstance(typeof(ObservableCollection<>).MakeGenericType(rowType));
            foreach (object item in list)
                Items.Add(_rowValue == null ? item : Activator.CreateInstance(rowType, item));
            ((INotifyCollectionChanged)Items).CollectionChanged += (sender, args) => edited();
        }

        public string Name { get; }

        public bool IsList { get; }

        public IList Items { get; }

        /// <summary>
        /// Puts the rows of a list in the rule's list (a new name row not typed in yet is left out).
        /// </summary>
        public void WriteBack()
        {
            if (_list == null)
                return;
            _list.Clear();
            foreach (object row in Items)
            {
                object item = _rowValue == null ? row : _rowValue.GetValue(row);
                if (item != null)
                    _list.Add(item);
            }
        }
    }
}
