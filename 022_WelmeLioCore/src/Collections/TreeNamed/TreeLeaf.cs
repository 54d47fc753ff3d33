/*
 * Models one named node of a tree whose children sit in a name-sorted TreeLeafCollection and which
 * may carry one item. Each leaf knows its owning collection, so it can climb to its parent and on
 * to the TreeRoot at the top. That root keeps a map from item to leaf, which setting Item and
 * deleting leaves keep current. Renames go through the owning collection so sibling order and
 * change events stay consistent. Paths are joined with '/' and split on either directory
 * separator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Collections.TreeNamed.Extras;


// See this as an example how collections should throw solid change events all the time

namespace WelmeLio.Core.Collections.TreeNamed
{
   public class TreeLeaf<TItem> : ITreeNode<TreeLeaf<TItem>>
   {
      /// <summary>
      /// The collection holding this leaf. It is null for a root and for a leaf after _Unlink,
      /// which is what makes Parent return null.
      /// </summary>
      private TreeLeafCollection<TItem> _tlcOwner;
      private string _strName;
      private TItem _itemWrap;
      /// <summary>
      /// Created on first access to Children, so leaves that never get children carry no
      /// collection; ChildCount reads it without creating it.
      /// </summary>
      private TreeLeafCollection<TItem> _tlcChildren;
      /// <summary>
      /// Both the platform's primary and alternate directory separators are accepted when a path is
      /// split.
      /// </summary>
      private static readonly char[] s_acPathSplit = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };

      /// <summary>
      /// Root constructor: with no owning collection, Parent is null and this leaf is the top of
      /// its tree.
      /// </summary>
      protected TreeLeaf(string strRootName)
      {
         _tlcOwner = null;
         _itemWrap = default(TItem);
         _strName = strRootName;
      }

      internal TreeLeaf(TreeLeafCollection<TItem> flcOwner, string strName)
      {
         _tlcOwner = flcOwner;
         _itemWrap = default(TItem);
         _strName = strName;
      }

      public string Name
      {
         get { return (_strName); }
         // The owning collection's _RenameItem applies the new name, re-sorts the siblings and
         // raises Moving and Moved. The comparison is ordinal, so a case-only change such as
         // "beta" to "Beta" still goes through.
         set
         {
            if (String.CompareOrdinal(_strName, value) != 0)
               _tlcOwner._RenameItem(this, value);
         }
      }

      public string LeafPath
      {
         get { return (GetPath(false)); }
      }

      public TItem Item
      {
         get { return (_itemWrap); }
         // The root's map is keyed by item, so the old entry is removed before the value changes
         // and the new one is added after. The map's Add throws if another leaf in the same tree
         // already holds an equal item.
         set
         {
            if (Object.Equals(_itemWrap, value) == false)
            {
               TreeRoot<TItem> treeRoot = _GetRootItem();

               treeRoot._ItemMapRemove(this);
               _itemWrap = value;
               treeRoot._ItemMapAdd(this);
            }
         }
      }

      public bool HasItem
      {
         // A value equal to default(TItem), such as null or 0, counts as no item, so it is never
         // added to the root's map.
         get { return (Object.Equals(_itemWrap, default(TItem)) == false); }
      }

      public TreeLeaf<TItem> Parent
      {
         get
         {
            if (_tlcOwner == null)
               return null;

            return _tlcOwner.Owner;
         }
      }

      public TreeLeafCollection<TItem> Children
      {
         get
         {
            if (_tlcChildren == null)
               _tlcChildren = new TreeLeafCollection<TItem>(this);

            return _tlcChildren;
         }
      }

      public int ChildCount
      {
         get
         {
            if (_tlcChildren == null)
               return 0;

            return _tlcChildren.Count;
         }
      }

      IObservableCollectionIndexed<TreeLeaf<TItem>> ITreeNode<TreeLeaf<TItem>>.Children
      {
         get { return (Children); }
      }

      /// <summary>
      /// Counts this leaf and every ancestor. For leaf b under a under the root, the loop counts b,
      /// a and the root for 3, or 2 without the root; a root alone gives 1 or 0.
      /// </summary>
      public int GetDepth(bool bIncludeRoot)
      {
         int intDepth;

         intDepth = 0;
         for (TreeLeaf<TItem> flTest = this; flTest != null; flTest = flTest.Parent)
         {
            intDepth++;
         }

         if (bIncludeRoot == false)
            intDepth--;

         return (intDepth);
      }

      public string GetPath()
      {
         return (GetPath(false, false));
      }

      public string GetPath(bool bIncludeRoot)
      {
         return GetPath(false, bIncludeRoot);
      }

      /// <summary>
      /// Names are pushed upward into a stack so they pop out top first. For b under a under root
      /// r, GetPath(true, true) gives "r/a/b" and GetPath(false, false) gives "a". A root gives ""
      /// unless both flags are set.
      /// </summary>
      public string GetPath(bool bIncludeLeaf, bool bIncludeRoot)
      {
         StringBuilder sbuildPath = new StringBuilder();
         Stack<string> stkPath = new Stack<string>();

         for (TreeLeaf<TItem> flTest = (bIncludeLeaf ? this : Parent); flTest != null; flTest = flTest.Parent)
         {
            stkPath.Push(flTest.Name);
         }

         if (bIncludeRoot == false && stkPath.Count > 0)
            stkPath.Pop();
         while (stkPath.Count > 0)
         {
            if (sbuildPath.Length > 0)
               sbuildPath.Append('/');
            sbuildPath.Append(stkPath.Pop());
         }

         return (sbuildPath.ToString());
      }

      /// <summary>
      /// Follows the path one segment at a time, matching names case-insensitively, and returns
      /// null at the first missing segment. Unlike in EnsurePath, empty segments are not skipped
      /// but looked up as a child with an empty name.
      /// </summary>
      public TreeLeaf<TItem> GotoPath(string strPath)
      {
         TreeLeaf<TItem> flFind;
         string[] acPath;

         if (String.IsNullOrEmpty(strPath))
            return (this);

         flFind = this;
         acPath = strPath.Split(s_acPathSplit);
         foreach (string strFolder in acPath)
         {
            flFind = flFind.Children.Find(strFolder);
            if (flFind == null)
               return null;
         }

         return flFind;
      }

      /// <summary>
      /// Add creates each missing segment and returns existing ones, so on a leaf with child "A",
      /// "a/b" reuses "A" and creates "b". Empty segments from doubled or leading separators are
      /// skipped, and each created leaf raises Added.
      /// </summary>
      public TreeLeaf<TItem> EnsurePath(string strPath)
      {
         TreeLeaf<TItem> flFind;
         string[] acPath;

         if (String.IsNullOrEmpty(strPath))
            return (this);

         flFind = this;
         acPath = strPath.Split(s_acPathSplit);
         foreach (string strFolder in acPath)
         {
            if (String.IsNullOrEmpty(strFolder))
               continue;

            flFind = flFind.Children.Add(strFolder);
         }

         return flFind;
      }

      /// <summary>
      /// Lazily yields this leaf, then each ancestor up to the top, keeping those the filter
      /// accepts, nearest first.
      /// </summary>
      public IEnumerable<TreeLeaf<TItem>> IteratePath(Func<TreeLeaf<TItem>, bool> funcFilter)
      {
         TreeLeaf<TItem> flTest;

         flTest = this;
         while (flTest != null)
         {
            if (funcFilter(flTest))
               yield return (flTest);

            flTest = flTest.Parent;
         }
      }

      /// <summary>
      /// Yields descendants only, in depth-first pre-order; the leaf itself is not included.
      /// </summary>
      public IEnumerable<TreeLeaf<TItem>> AllSubItems()
      {
         TreeLeafEnumerator<TItem> treeIterator;

         treeIterator = new TreeLeafEnumerator<TItem>(this);
         while (treeIterator.MoveNext())
            yield return treeIterator.Current;
      }

      /// <summary>
      /// An empty name returns false before the regex is built. Neither Add nor the Name setter
      /// calls this.
      /// </summary>
      public static bool IsValidName(string strName)
      {
         Regex reFix;

         if (strName.Length > 0)
         {
            // The pattern must match the whole name, letters and digits only; a null name throws.
            reFix = new Regex("^[0-9a-z]+\\z", RegexOptions.IgnoreCase | RegexOptions.Compiled);

            return (reFix.IsMatch(strName));
         }

         return (false);
      }

      internal void _SetName(string strName)
      {
         _strName = strName;
      }

      /// <summary>
      /// Clears the item and owner of a leaf being deleted. Callers remove its map entry first,
      /// because _ItemMapRemove needs the item still set to find the key.
      /// </summary>
      internal void _Unlink()
      {
         if (HasItem)
            _itemWrap = default(TItem);
         _tlcOwner = null;
      }

      /// <summary>
      /// Climbs parents to the first TreeRoot, or returns null when the topmost ancestor is a plain
      /// leaf, as after _Unlink.
      /// </summary>
      internal TreeRoot<TItem> _GetRootItem()
      {
         TreeLeaf<TItem> flTemp;

         flTemp = this;
         while (flTemp != null && (flTemp is TreeRoot<TItem>) == false)
            flTemp = flTemp.Parent;

         return (flTemp as TreeRoot<TItem>);
      }
   }
}
