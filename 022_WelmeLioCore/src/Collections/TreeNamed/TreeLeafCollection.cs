/*
 * Holds a leaf's children in a list sorted case-insensitively by name, with at most one child per
 * name, so lookups use binary search. Add, delete and rename keep the owning root's item map in
 * step. Each change is reported twice: to this collection's CollectionChanged subscribers and,
 * through the root, to TreeChanged. Deletes clear the subtree first, and the root's delete depth
 * lets only the outermost delete raise events. A renaming flag stops a rename from re-entering
 * itself while its events run.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using WelmeLio.Core.Collections.Events;
using CollectionChangeAction = WelmeLio.Core.Collections.Constant.CollectionChangeAction;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Extensions;


namespace WelmeLio.Core.Collections.TreeNamed
{
   public class TreeLeafCollection<TItem> : IObservableCollectionIndexed<TreeLeaf<TItem>>
   {
      /// <summary>
      /// Kept in _FindLocation's ordinal ignore-case order. Every insert uses the position the
      /// search returns, which keeps later searches valid.
      /// </summary>
      private readonly List<TreeLeaf<TItem>> _lstItems = new List<TreeLeaf<TItem>>();
      private readonly TreeLeaf<TItem> _tlOwner;
      /// <summary>
      /// Set for the duration of _RenameItem, so a rename started from a Moving or Moved handler on
      /// this collection is ignored.
      /// </summary>
      private bool _bRenaming;

      internal TreeLeafCollection(TreeLeaf<TItem> flOwner)
      {
         _tlOwner = flOwner;
      }

      internal TreeLeaf<TItem> Owner
      {
         get { return (_tlOwner); }
      }

      public int Count
      {
         get { return (_lstItems.Count); }
      }

      public TreeLeaf<TItem> this[int intIndex]
      {
         get { return (_lstItems[intIndex]); }
      }

      /// <summary>
      /// A negative search result is the complement of the insert point. With children "alpha" and
      /// "gamma", Add("beta") gets -2, inserts at ~-2 = 1 and raises Added with 1. Add("GAMMA")
      /// finds index 1 and returns the existing leaf unchanged, with no event.
      /// </summary>
      public TreeLeaf<TItem> Add(string strName)
      {
         TreeLeaf<TItem> flAdded;
         int intIndex;

         intIndex = _FindLocation(strName);
         if (intIndex < 0)
         {
            TreeRoot<TItem> treeRoot;

            treeRoot = _tlOwner._GetRootItem();
            flAdded = new TreeLeaf<TItem>(this, strName);
            _lstItems.Insert(~intIndex, flAdded);
            OnCollectionChanged(treeRoot, CollectionChangeAction.Added, ~intIndex);
         }
         else
            flAdded = _lstItems[intIndex];

         return (flAdded);
      }

      /// <summary>
      /// Deletes by name, not by reference; a name not present is ignored.
      /// </summary>
      public void Delete(TreeLeaf<TItem> flDelete)
      {
         Delete(flDelete.Name);
      }

      public void Delete(string strName)
      {
         int intIndex;

         intIndex = IndexOf(strName);
         if (intIndex != -1)
            DeleteAt(intIndex);
      }

      /// <summary>
      /// The subtree is emptied first. Then the leaf's map entry is removed while its item is still
      /// set, and finally the leaf is unlinked and dropped from the list. Removing is raised while
      /// the index still points at the leaf, Removed after it is gone.
      /// </summary>
      public void DeleteAt(int intIndex)
      {
         TreeRoot<TItem> treeRoot;
         TreeLeaf<TItem> leafDelete;

         treeRoot = _tlOwner._GetRootItem();
         leafDelete = _lstItems[intIndex];

         // The root's depth counter returns true only for the outermost delete, so the recursive
         // DeleteAll calls on children raise no events of their own.
         if (treeRoot._StartDelete())
            OnCollectionChanged(treeRoot, CollectionChangeAction.Removing, intIndex);

         leafDelete.Children.DeleteAll();
         treeRoot._ItemMapRemove(leafDelete);
         leafDelete._Unlink();
         _lstItems.RemoveAt(intIndex);

         if (treeRoot._EndDelete())
            OnCollectionChanged(treeRoot, CollectionChangeAction.Removed, intIndex);
      }

      public void DeleteAll()
      {
         TreeRoot<TItem> treeRoot;

         // This section leaves the object in bad state and probably should be exception safe

         if (_lstItems.Count == 0)
            return;

         treeRoot = _tlOwner._GetRootItem();

         // An empty collection has already returned with no events. A non-empty one is reported as
         // a single Reseting/Reset pair with index -1 rather than one removal per child.
         if (treeRoot._StartDelete())
            OnCollectionChanged(treeRoot, CollectionChangeAction.Reseting, -1);

         // Each child's subtree and map entry are cleared before it is unlinked, as in DeleteAt.
         // The list is cleared only after the loop, since changing a List during foreach makes its
         // enumerator throw.
         foreach (TreeLeaf<TItem> flStep in _lstItems)
         {
            // We have to jump through this now that the children do cleanup

            flStep.Children.DeleteAll();
            treeRoot._ItemMapRemove(flStep);
            flStep._Unlink();
         }

         _lstItems.Clear();

         if (treeRoot._EndDelete())
            OnCollectionChanged(treeRoot, CollectionChangeAction.Reset, -1);
      }

      /// <summary>
      /// Returns null rather than throwing when no child has the name.
      /// </summary>
      public TreeLeaf<TItem> Find(string strName)
      {
         int intIndex;

         intIndex = _FindLocation(strName);
         if (intIndex >= 0)
            return _lstItems[intIndex];

         return (null);
      }

      public bool Contains(string strName)
      {
         return (IndexOf(strName) != -1);
      }

      public int IndexOf(string strName)
      {
         int intIndex;

         intIndex = _FindLocation(strName);
         if (intIndex >= 0)
            return intIndex;

         return (-1);
      }

      /// <summary>
      /// Returns the name itself if it is free, otherwise appends a counter starting at 2. With
      /// children "Folder" and "folder 2", GetNextName("Folder") returns "Folder 3", since Contains
      /// ignores case.
      /// </summary>
      public string GetNextName(string strName)
      {
         return (_FindNextName(strName, true));
      }

      public IEnumerator<TreeLeaf<TItem>> GetEnumerator()
      {
         IEnumerator enumSource;

         enumSource = _lstItems.GetEnumerator();
         while (enumSource.MoveNext())
            yield return (TreeLeaf<TItem>)enumSource.Current;
      }

      IEnumerator IEnumerable.GetEnumerator()
      {
         return (_lstItems.GetEnumerator());
      }

      public event CollectionChangeEventIndexedDelegate<TreeLeaf<TItem>> CollectionChanged
      {
         add { _evntCollectionChanged += value; }
         remove { _evntCollectionChanged -= value; }
      }

      private event CollectionChangeEventIndexedDelegate<TreeLeaf<TItem>> _evntCollectionChanged;

      /// <summary>
      /// Notifies this collection's subscribers first, then the root's TreeChanged with the owning
      /// leaf as parent. The root event fires even when this collection has no subscribers.
      /// </summary>
      protected virtual void OnCollectionChanged(TreeRoot<TItem> treeRoot, CollectionChangeAction changeAction, int intIndex)
      {
         if (_evntCollectionChanged != null)
         {
            CollectionChangeEventIndexedEventArgs<TreeLeaf<TItem>> args;

            args = new CollectionChangeEventIndexedEventArgs<TreeLeaf<TItem>>(changeAction, intIndex);

            _evntCollectionChanged(this, args);
         }

         treeRoot._FireChangeEvent(changeAction, _tlOwner, intIndex);
      }

      /// <summary>
      /// Used for Moved: local subscribers receive both the new and the old index, the root's event
      /// only the new one.
      /// </summary>
      protected virtual void OnCollectionChanged(TreeRoot<TItem> treeRoot, CollectionChangeAction changeAction, int intIndex, int intIndexOther)
      {
         if (_evntCollectionChanged != null)
         {
            CollectionChangeEventIndexedEventArgs<TreeLeaf<TItem>> args;

            args = new CollectionChangeEventIndexedEventArgs<TreeLeaf<TItem>>(changeAction, intIndex, intIndexOther);

            _evntCollectionChanged(this, args);
         }

         treeRoot._FireChangeEvent(changeAction, _tlOwner, intIndex);
      }

      /// <summary>
      /// Throws ArgumentOutOfRangeException if another child already has the name, ignoring case.
      /// Renaming a leaf to a case variant of its own name finds the leaf itself and is allowed.
      /// </summary>
      internal void _RenameItem(TreeLeaf<TItem> flChanged, string strName)
      {
         if (_bRenaming == false)
         {
            TreeRoot<TItem> treeRoot;

            treeRoot = _tlOwner._GetRootItem();

            // We are modifing so currently we don't exception safe

            try
            {
               int intIndex;
               int intIndexOld;

               _bRenaming = true;

               // Search to see if another exists in the folder that is just renamed

               intIndex = _FindLocation(strName);
               if (intIndex >= 0 && _lstItems[intIndex] != flChanged)
                  throw new ArgumentOutOfRangeException("The name '" + strName + "' already exists in this folder.");

               // Moving is raised with the old index before the leaf leaves the list.
               intIndexOld = _FindLocation(flChanged.Name);
               OnCollectionChanged(treeRoot, CollectionChangeAction.Moving, intIndexOld);
               _lstItems.RemoveAt(intIndexOld);
               flChanged._SetName(strName);

               if (intIndex < 0)
                  intIndex = ~intIndex;
               // The target was found before the leaf was removed, so a target after the old slot
               // shifts down by one. With [a, c, e], renaming a to d: the search gives ~2, so 2,
               // and the old index is 0. After removal the list is [c, e], 2 becomes 1, and the
               // result is [c, d, e].
               if (intIndex > intIndexOld)
                  intIndex--;

               _lstItems.Insert(intIndex, flChanged);
               OnCollectionChanged(treeRoot, CollectionChangeAction.Moved, intIndex, intIndexOld);

            }
            finally
            {
               _bRenaming = false;
            }
         }
      }

      private int _FindLocation(string strName)
      {
         // Compares stored names to the key with OrdinalIgnoreCase; callers treat a negative
         // result as the complement of the insertion point.
         return _lstItems.BinarySearch(strName, (name, item) => String.Compare(item.Name, name, StringComparison.OrdinalIgnoreCase));
      }

      /// <summary>
      /// With bTryOrigional false the first candidate is "name 1". With true the bare name is tried
      /// first and numbering then starts at 2.
      /// </summary>
      private string _FindNextName(string strName, bool bTryOrigional)
      {
         string strFind;
         int intStep;

         if (bTryOrigional)
         {
            intStep = 2;
            strFind = strName;
         }
         else
         {
            intStep = 1;
            strFind = $"{strName} {intStep++}";
         }

         while (Contains(strFind))
            strFind = $"{strName} {intStep++}";

         return (strFind);
      }
   }
}
