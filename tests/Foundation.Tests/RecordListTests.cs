/*
 * Tests for keyed record collections: a named collection filled from a comma list, a named tree
 * with case-insensitive lookup, an ID-indexed list, a list kept in comparer order, a hybrid 64-bit
 * dictionary probed during a walk, and a static ID index. The lists find items both by ID and by
 * position. Most asserts read IndexOf after each change to check that the ID-to-position index has
 * kept in step with the order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CollectionChangeAction = WelmeLio.Core.Collections.Constant.CollectionChangeAction;
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Collections.List.Record;
using WelmeLio.Core.Collections.List.Record.Interface;
using WelmeLio.Core.Collections.TreeNamed;
using Xunit;

namespace Foundation.Tests
{
    public class RecordListTests
    {
        /// <summary>
        /// ID is fixed when the item is made. Setting Name raises PropertyChanged, and the
        /// sorted-list tests change names after adding items and expect the order to follow.
        /// </summary>
        public class Item : IListItem<int>, INamedItem
        {
            private string _name;
            public Item(int id, string name) { ID = id; _name = name; }
            public int ID { get; }
            public string Name
            {
                get { return _name; }
                set { _name = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name")); }
            }
            public event PropertyChangedEventHandler PropertyChanged;
        }

        private class ByName : IComparer<Item>
        {
            /// <summary>
            /// Ordinal comparison, so names sort by character code.
            /// </summary>
            public int Compare(Item x, Item y) { return string.CompareOrdinal(x.Name, y.Name); }
        }

        /// <summary>
        /// Gives the IDs in enumeration order so that a list's order can be compared as an array.
        /// </summary>
        private static int[] Ids(IEnumerable<Item> items) { return items.Select(i => i.ID).ToArray(); }

        private class NamedItems : NamedItemCollection<int, Item>
        {
            /// <summary>
            /// New items are numbered Count + 1, so their IDs run 1, 2, ... in the order they are
            /// created.
            /// </summary>
            protected override Item CreateItem(string strName) { return new Item(Count + 1, strName); }
        }

        [Fact]
        public void AddNamesAddsEveryNameWithoutReadingTheResult()
        {
            var list = new NamedItems();
            // The text has spaces around the commas and b twice. A count of 2 means the second b
            // adds no item, and " a" is found as "a".
            list.AddNames("b, a,b");
            Assert.Equal(2, list.Count);
            Assert.True(list.ContainsName("a"));
        }

        [Fact]
        public void TreeLeafCanBeRenamedToItsOwnNameInOtherCase()
        {
            var root = new TreeRoot<string>("root");
            root.Children.Add("alpha");
            var leaf = root.Children.Add("docs");
            // Renaming docs to Docs must not count as a clash with itself. The leaf is still found
            // under the old lowercase spelling, and there are still two children.
            leaf.Name = "Docs";
            Assert.Equal("Docs", leaf.Name);
            Assert.Same(leaf, root.Children.Find("docs"));
            Assert.Equal(2, root.Children.Count);
        }

        [Fact]
        public void ListIndexFollowsInsertRemoveAndMove()
        {
            var list = new ListItemCollection<int, Item>();
            foreach (var id in new[] { 1, 2, 3, 4 })
                list.Add(new Item(id, "n" + id));

            // Inserting 9 at the front gives 9,1,2,3,4, so 4 moves to position 4 and 9 is at 0.
            list.Insert(0, new Item(9, "n9"));
            Assert.Equal(4, list.IndexOf(4));
            Assert.Equal(0, list.IndexOf(9));

            // 9,1,3,4 remains, and 3 moves up to position 2. A second Remove(2) finds nothing and
            // returns false.
            Assert.True(list.Remove(2));
            Assert.False(list.Remove(2));
            Assert.Equal(2, list.IndexOf(3));
            Assert.Equal(-1, list.IndexOf(2));

            // Moving 9 to position 3 gives 1,3,4,9.
            Assert.True(list.MoveTo(list.Find(9), 3));
            Assert.Equal(new[] { 1, 3, 4, 9 }, Ids(list.Cast<Item>()));
            Assert.Equal(3, list.IndexOf(9));
            Assert.Equal(0, list.IndexOf(1));
            // With item 1 at the front, -1 is refused. A move with 2 then puts it at position 2:
            // 3,4,1,9.
            Assert.False(list.MoveItem(list.Find(1), -1));
            Assert.True(list.MoveItem(list.Find(1), 2));
            Assert.Equal(new[] { 3, 4, 1, 9 }, Ids(list.Cast<Item>()));
            Assert.Equal(2, list.IndexOf(1));

            // An ID that is already present cannot be added again.
            Assert.Throws<ArgumentException>(() => list.Add(new Item(4, "again")));
        }

        [Fact]
        public void RemoveSetsAndLoadReplaceTheContents()
        {
            var list = new ListItemCollection<int, Item>();
            // Loading nothing into an empty list reports no change (false). Loading six items
            // reports a change.
            Assert.False(list.Load(new Item[0]));
            Assert.True(list.Load(Enumerable.Range(1, 6).Select(i => new Item(i, "n" + i))));

            // 42 is not present, so two items are removed: 2 and 3.
            Assert.Equal(2, list.Remove(new HashSet<int> { 2, 3, 42 }));
            Assert.Equal(new[] { 1, 4, 5, 6 }, Ids(list.Cast<Item>()));
            // Every item not in {4,6} is removed, which is 1 and 5, a count of 2.
            Assert.Equal(2, list.RemoveNot(new HashSet<int> { 4, 6 }));
            Assert.Equal(new[] { 4, 6 }, list.AllIDs().ToArray());
            Assert.Equal(1, list.IndexOf(6));

            // 6 already exists, so the callback copies "changed" into the held item. 7 is new and
            // is appended at position 2.
            Assert.True(list.Update(new[] { new Item(6, "changed"), new Item(7, "new") }, (from, to) => to.Name = from.Name));
            Assert.Equal("changed", list.Find(6).Name);
            Assert.Equal(2, list.IndexOf(7));

            // Load replaces the whole contents: 8 alone, at position 0, and 4 is gone.
            Assert.True(list.Load(new[] { new Item(8, "only") }));
            Assert.Equal(0, list.IndexOf(8));
            Assert.False(list.Contains(4));
        }

        [Fact]
        public void SortedListPlacesItemsByComparerAndResortsOnEdit()
        {
            var list = new SortedItemCollection<int, Item>(new ByName());
            list.Add(new Item(1, "m"));
            list.Add(new Item(2, "c"));
            list.Add(new Item(3, "x"));
            // Add returns the position. The new "m" goes after the existing "m": c, m(1), m(4), x,
            // so the position is 2.
            Assert.Equal(2, list.Add(new Item(4, "m")));
            Assert.Equal(new[] { 2, 1, 4, 3 }, Ids(list.Cast<Item>()));

            // Renaming 3 to "a" moves it from the end to the front: 3,2,1,4.
            list.Find(3).Name = "a";
            Assert.Equal(new[] { 3, 2, 1, 4 }, Ids(list.Cast<Item>()));
            Assert.Equal(0, list.IndexOf(3));
            Assert.Equal(3, list.IndexOf(4));

            // Renaming it to "z" sends it to the end, and 2 becomes the first item.
            list.Find(3).Name = "z";
            Assert.Equal(3, list.IndexOf(3));
            Assert.Equal(0, list.IndexOf(2));
        }

        [Fact]
        public void SortedListReportsALoneItemEditAndAnEmptyingLoad()
        {
            var list = new SortedItemCollection<int, Item>(new ByName());
            list.Add(new Item(1, "m"));
            var actions = new List<CollectionChangeAction>();
            var properties = new List<string>();
            list.CollectionChanged += (sender, args) => actions.Add(args.ChangeAction);
            list.PropertyChanged += (sender, args) => properties.Add(args.PropertyName);

            // The only item is renamed and keeps its place, but the edit must still be reported as
            // Changed.
            list.Find(1).Name = "n";
            Assert.Contains(CollectionChangeAction.Changed, actions);

            // Emptying a list that holds items counts as a change, and Count is announced through
            // PropertyChanged.
            Assert.True(list.Load(new Item[0]));
            Assert.Contains("Count", properties);
        }

        [Fact]
        public void HybridDictionaryLookupOfAnAbsentKeyLeavesAWalkGoing()
        {
            var dict = new IDDictionary64Hybrid<string>();
            dict.Set(1, "one");
            dict.Set(2, "two");
            var keys = new List<ulong>();
            foreach (var pair in dict)
            {
                keys.Add(pair.Key);
                // Looking up the absent keys 301 and 302 in the middle of the foreach must not
                // disturb it. Both keys are still visited, in order.
                Assert.False(dict.Contains(300 + pair.Key));
            }
            Assert.Equal(new ulong[] { 1, 2 }, keys);
        }

        [Fact]
        public void StaticIndexMapsIdsToPositionsLastDuplicateWinning()
        {
            // ID 5 appears twice. The later one at position 2 wins, and the index holds two
            // distinct IDs.
            var items = new List<Item> { new Item(5, "a"), new Item(7, "b"), new Item(5, "c") };
            var index = new IDIndexStatic<int, Item>(items);

            Assert.Equal(2, index.Count);
            Assert.Equal(2, index.GetIndexByID(5));
            // GetIndex looks up by the item's ID, so a different Item object with ID 7 finds
            // position 1.
            Assert.Equal(1, index.GetIndex(new Item(7, "other")));
            Assert.Equal(-1, index.GetIndexByID(9));
        }
    }
}
