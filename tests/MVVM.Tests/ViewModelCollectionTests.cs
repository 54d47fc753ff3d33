/*
 * Tests for the MVVM collection layer: view-model lists that mirror a model collection through
 * adaptors, sorted bound lists, a model list that is set and sorted, a two-way adaptor, a sorted
 * bound tree, deferred and lazily rebuilt views, and lists that count checked items. The model
 * collections raise change events. The mirrors and bound lists make one view item per model
 * through the factory they are given. After every change the view items are expected to match the
 * models in order, and several tests also check which change notifications are raised.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using WelmeLio.Core.Collections.Constant;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Collections.List.Indexed;
using WelmeLio.Core.Collections.List.Record.Interface;
using WelmeLio.Core.MVVM.ListSync;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;
using WelmeLio.Core.MVVM.ViewModelList;
using WelmeLio.Core.MVVM.ViewModelListSync.Embellisher;
using WelmeLio.Core.MVVM.ViewModelTree;
using Xunit;

namespace MVVM.Tests
{
    public class ViewModelCollectionTests
    {
        private sealed class ItemView : IViewModelItem<string>
        {
            /// <summary>
            /// The bound lists find a view by its Model, so the model string acts as the key.
            /// </summary>
            public ItemView(string model) => Model = model;
            public string Model { get; }
        }

        private sealed class Folder : INamedItem
        {
            public Folder(string name) => Name = name;
            public string Name { get; }
        }

        private sealed class FolderRoot : BoundTreeRoot<Folder>
        {
            /// <summary>
            /// Names are compared ignoring case, so children are found and removed whatever their
            /// case. CreateItem builds the Folder model for each new leaf from its name.
            /// </summary>
            public FolderRoot() : base("Root", StringComparison.OrdinalIgnoreCase) { }
            public override Folder CreateItem(BoundTreeLeaf<Folder> treeLeafParent, string strName) => new Folder(strName);
        }

        [Fact]
        public void ListViewModelsFollowTheirModelCollection()
        {
            var models = new SyncableIndexed<string>(new[] { "a", "b" });
            // This mirror is built directly over models. The bound list below is fed only by the
            // adaptor.
            var mirror = new MMVCollectionBase<string, ItemView>(models, model => new ItemView(model));
            var bound = new BoundItemCollection<string, ItemView>(model => new ItemView(model));
            var changes = new List<NotifyCollectionChangedAction>();
            bound.CollectionChanged += (sender, args) => changes.Add(args.Action);

            using (new ObservableToBoundAdaptor<string, ItemView>(models, bound, syncContentWithLifetime: true))
            {
                models.Add("c");
                models.Insert(0, "z");
                // The models go from a,b to a,b,c, then z,a,b,c. Moving index 0 to 3 gives
                // a,b,c,z, and removing b leaves a,c,z.
                models.MoveTo(0, 3);
                models.Remove("b");

                var expected = new[] { "a", "c", "z" };
                Assert.Equal(expected, models.ToArray());
                Assert.Equal(expected, mirror.Select(view => view.Model).ToArray());
                Assert.Equal(expected, bound.Select(view => view.Model).ToArray());
                // The bound list finds each entry by its model, also after the move.
                Assert.All(expected, model => Assert.Same(bound[Array.IndexOf(expected, model)], bound[model]));
                // MoveTo must reach the bound list as a Move and not as a remove followed by an
                // add.
                Assert.Contains(NotifyCollectionChangedAction.Move, changes);

                // Load replaces all the models, and both view lists shrink to the single "x".
                models.Load(new[] { "x" });
                Assert.Equal(new[] { "x" }, mirror.Select(view => view.Model).ToArray());
                Assert.Equal(new[] { "x" }, bound.Select(view => view.Model).ToArray());
            }

            // The adaptor bound the content to its lifetime, so disposing it empties the list.
            Assert.Equal(0, bound.Count);
        }

        [Fact]
        public void SortedListViewModelsKeepTheirOrder()
        {
            // Items are placed by the ordinal comparer whatever the order of Load and Add, so "m"
            // ends up at position 3 in a,c,f,m,x.
            var bound = new BoundItemCollection<string, ItemView>(model => new ItemView(model)) { SortComparer = StringComparer.Ordinal };
            bound.Load(new[] { "m", "c" });
            bound.Add("x");
            bound.Add("a");
            bound.Add("f");

            Assert.Equal(new[] { "a", "c", "f", "m", "x" }, bound.Select(view => view.Model).ToArray());
            Assert.Equal(3, bound.IndexOf("m"));
        }

        /// <summary>
        /// Key can be changed after the entry is in a list, which changes its sort place.
        /// </summary>
        private sealed class Entry
        {
            public int Key;
        }

        private sealed class EntryView : IViewModelItem<Entry>
        {
            public EntryView(Entry model) => Model = model;
            public Entry Model { get; }
        }

        [Fact]
        public void SortedListMovesAnUpdatedItemToItsNewPlace()
        {
            var entries = Enumerable.Range(1, 5).Select(key => new Entry { Key = key }).ToArray();
            var bound = new BoundItemCollection<Entry, EntryView>(model => new EntryView(model))
            {
                SortComparer = Comparer<Entry>.Create((x, y) => x.Key.CompareTo(y.Key))
            };
            bound.AddRange(entries);

            entries[2].Key = 10;
            // Entry 3's key becomes 10 in place. AddReplace with the same model moves its view
            // from the middle to the end: 1,2,4,5,10.
            bound.AddReplace(entries[2]);

            Assert.Equal(new[] { 1, 2, 4, 5, 10 }, bound.Select(view => view.Model.Key).ToArray());
            Assert.Equal(4, bound.IndexOf(entries[2]));
        }

        [Fact]
        public void ModelListFindsItemsAfterASetOrASort()
        {
            var models = new BoundCollection<string>();
            models.AddRange(new[] { "m", "c", "x" });

            // Setting position 0 replaces "m" with "z", giving z,c,x, and the index must find "z"
            // at 0.
            models[0] = "z";
            Assert.Equal(0, models.IndexOf("z"));

            models.SortComparer = StringComparer.Ordinal;
            // The sort gives c,x,z. Remove must then find "x" at its new position, which leaves
            // c,z.
            models.Sort();
            Assert.True(models.Remove("x"));
            Assert.Equal(new[] { "c", "z" }, models.ToArray());
        }

        [Fact]
        public void TwoWayAdaptorReloadReplacesTheSource()
        {
            var models = new SyncableIndexed<string>(new[] { "a", "b" });
            var bound = new BoundItemCollection<string, ItemView>(model => new ItemView(model));
            // Both lists hold a,b before the adaptor links them.
            bound.Load(models);

            using (new SyncableExBoundAdaptor<string, ItemView>(models, bound))
            {
                // A Load on the bound list goes back through the adaptor and replaces the source's
                // contents.
                bound.Load(new[] { "c" });
                Assert.Equal(new[] { "c" }, models.ToArray());
            }
        }

        [Fact]
        public void TreeLeavesStaySortedAndRemoveWithTheirChildren()
        {
            var root = new FolderRoot();
            var treeChanges = new List<CollectionChangeAction>();
            root.TreeChanged += (sender, args) => treeChanges.Add(args.ChangeAction);

            // Creates Docs, Letters and 2024 as needed and returns the deepest leaf.
            var leaf = root.EnsurePath("Docs/Letters/2024");
            root.Children.Add("Archive");
            root.Children.Add("Code");

            Assert.Equal("2024", leaf.Model.Name);
            Assert.Same(root.Children.Find("Docs"), leaf.Parent.Parent);
            // Docs was added first, yet the children are kept sorted by name: Archive, Code, Docs.
            Assert.Equal(new[] { "Archive", "Code", "Docs" }, root.Children.Select(child => child.Name).ToArray());

            // The lowercase name still matches Docs. Its subtree goes with it, and the last
            // TreeChanged action reported is Removed.
            root.Children.Remove("docs");

            Assert.Equal(new[] { "Archive", "Code" }, root.Children.Select(child => child.Name).ToArray());
            Assert.Null(root.Children.Find("Docs"));
            Assert.Equal(CollectionChangeAction.Removed, treeChanges.Last());
        }

        [Fact]
        public void DeferredViewTakesInSourceChangesWhenReleased()
        {
            var models = new SyncableIndexed<string>(new[] { "a", "b" });
            var view = new MMVCollection<string>(models);
            Assert.Equal(2, view.Count);

            // The add is expected to be held back while the deferral token is alive, and to be
            // taken in once the token is disposed.
            using (view.DeferRefresh())
                models.Add("c");

            Assert.Equal(3, view.Count);
            Assert.Equal("c", view[2]);
        }

        [Fact]
        public void UnreadViewTakesInASourceAddOnce()
        {
            var models = new SyncableIndexed<string>(new[] { "a" });
            var view = new MMVCollection<string>(models);
            // The view is not read before the add. The add must still be counted once, giving 2
            // and not 3.
            models.Add("b");
            Assert.Equal(2, view.Count);
            Assert.Equal("b", view[1]);
        }

        [Fact]
        public void ViewResetsBeforeASourceRemoveOverAPendingRebuild()
        {
            var view = new MMVCollection<string>(new SyncableIndexed<string>(new[] { "a", "b" }));
            // Reading Count builds the view from the first source.
            Assert.Equal(2, view.Count);
            var models = new SyncableIndexed<string>(new[] { "x", "y" });
            // The view is switched to a new source and has not been rebuilt from it when the
            // removal arrives. It is expected to raise Reset first and then Remove, leaving "x".
            view.ObservableSource = models;
            var actions = new List<string>();
            view.CollectionChanged += (s, e) => actions.Add(e.Action.ToString());
            models.RemoveAt(1);
            Assert.Equal("Reset,Remove", string.Join(",", actions));
            Assert.Equal("x", view[0]);
        }

        [Fact]
        public void SettingSeveralChecksRaisesOneCheckChange()
        {
            var models = new SyncableIndexed<string>(new[] { "a", "b", "c" });
            // Makes one ItemCheck view for each model.
            var checks = new MMVCollectionCheck<string, ItemCheck<string>>(models, model => new ItemCheck<string>(model));
            var changed = new List<ItemCheck<string>>();
            checks.CheckChanged += (sender, args) => changed.Add(args.Item);

            // Checking two items in one call is expected to raise CheckChanged once, with a null
            // item, while CheckedCount reaches 2.
            checks.SetCheckedItems(new[] { "a", "c" });

            Assert.Equal(new ItemCheck<string>[] { null }, changed.ToArray());
            Assert.Equal(2, checks.CheckedCount);
        }

        private sealed class Row : IListItem<int>
        {
            public int ID { get; set; }
            public bool Ticked;
            /// <summary>
            /// Adding and removing handlers does nothing, so only ID and Ticked matter here.
            /// </summary>
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged { add { } remove { } }
        }

        [Fact]
        public void CheckedCountTakesInAnAddedTickedRow()
        {
            var rows = new BoundItemCollectionCheckSync<int, Row, ItemCheckSync<int, Row>>(
                row => new ItemCheckSync<int, Row>(row) { IsChecked = row.Ticked });
            rows.Add(new Row { ID = 1 });
            Assert.Equal(0, rows.CheckedCount);

            // The row arrives already ticked, so adding it must raise CheckedCount from 0 to 1.
            rows.Add(new Row { ID = 2, Ticked = true });

            Assert.Equal(1, rows.CheckedCount);
        }
    }
}
