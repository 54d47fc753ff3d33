/*
 * Models one tree node, which wraps an item or, for a root built from a name alone, holds only a
 * name. Parent comes from the collection that owns the node, and the children's collection is
 * created only when first read. Paths are built and resolved by walking Parent links upward or
 * child collections downward. When the item reports a property change, the node passes it to its
 * owning collection, which repositions the node on a rename and raises change events.
 */
using WelmeLio.Core.Collections.Tree.Record.Interface;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Data.Model.Structure.Extras;
using WelmeLio.Core.Data.Model.Structure.Events;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;

namespace WelmeLio.Core.Data.Model.Structure {
	public class TreeLeaf<TID, TItem> : ITreeNode<TreeLeaf<TID, TItem>>
		where TItem : ITreeItem<TID>
	{
		private static readonly char[] s_acPathSplit = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };

		private TreeLeafCollection<TID, TItem> _tlcOwner;
		private TItem _itemWrap;
		private String _strName;
		private TreeLeafCollection<TID, TItem> _tlcChildren = null;

		protected TreeLeaf(TreeLeafCollection<TID, TItem> flcOwner, String strRootName) {
			_tlcOwner = flcOwner;
			_itemWrap = default(TItem);
			_strName = strRootName;
		}

		internal TreeLeaf(TreeLeafCollection<TID, TItem> flcOwner, TItem itemWrap) {
			_tlcOwner = flcOwner;
			_itemWrap = itemWrap;

			// Name is copied here and afterwards changed only by the owning collection when the
			// item reports a "Name" change.
			_strName = _itemWrap.Name;

			_HookPropertyChanged(_itemWrap);
		}

		public TID ID {
			get {
				// A node built from a name alone has no item, so its ID is default(TID); TreeRoot
				// treats that default as meaning the root.
				return (Object.Equals(_itemWrap, default(TItem)) == false)
					? _itemWrap.ID
					: default(TID);
			}
		}

		public String Name {
			get => _strName;
			internal set {
				_strName = value;
			}
		}

		public String LeafPath {
			get {
				return GetPath(true, false);
			}
		}

		public TItem Item {
			get => _itemWrap;
		}

		public bool HasItem {
			get => !(Object.Equals(_itemWrap, default(TItem)));
		}

		public TreeLeaf<TID, TItem> Parent {
			get {
				if (_tlcOwner == null)
					return null;

				return _tlcOwner.Owner;
			}
		}

		public TreeLeafCollection<TID, TItem> Children {
			get {
				// The field is assigned before _LeafOpening runs, so leaf-opening handlers that
				// fill or read Children reuse this collection rather than re-entering creation.
				if (_tlcChildren == null) {
					_tlcChildren = new TreeLeafCollection<TID, TItem>(this);
					_tlcChildren._LeafOpening();
				}

				return _tlcChildren;
			}
		}
		IObservableCollectionIndexed<TreeLeaf<TID, TItem>> ITreeNode<TreeLeaf<TID, TItem>>.Children
			=> this.Children;

		/// <summary>
		/// Counts nodes from this one up to the top. Example: a grandchild of the root gives 3, or
		/// 2 when the root is excluded.
		/// </summary>
		public int GetDepth(bool bIncludeRoot) {
			int intDepth = 0;
			for (TreeLeaf<TID, TItem> flLevel = this; flLevel != null; flLevel = flLevel.Parent) {
				intDepth++;
			}

			if (bIncludeRoot == false)
				intDepth--;

			return intDepth;
		}

		public String GetPath() {
			return GetPath(false, false);
		}

		public String GetPath(bool bIncludeRoot) {
			return GetPath(false, bIncludeRoot);
		}

		/// <summary>
		/// Example: root R, child A, grandchild B; on B, GetPath(true, false) pushes B, A, R, pops
		/// R, and returns "A" + AltDirectorySeparatorChar + "B". bIncludeRoot drops whatever node
		/// is topmost, and on the root with bIncludeLeaf true the result is empty.
		/// </summary>
		public String GetPath(bool bIncludeLeaf, bool bIncludeRoot) {
			StringBuilder sbPath = new StringBuilder();
			Stack<String> stkPath = new Stack<String>();
			for (TreeLeaf<TID, TItem> flLevel = (bIncludeLeaf ? this : this.Parent); flLevel != null; flLevel = flLevel.Parent) {
				stkPath.Push(flLevel.Name);
			}

			if (bIncludeRoot == false && stkPath.Count > 0)
				stkPath.Pop();

			while (stkPath.Count > 0) {
				if (sbPath.Length > 0)
					sbPath.Append(Path.AltDirectorySeparatorChar);

				sbPath.Append(stkPath.Pop());
			}

			return sbPath.ToString();
		}

		/// <summary>
		/// Resolves the path relative to this node, with names matched case-insensitively, and
		/// returns null at the first segment that has no match.
		/// </summary>
		public TreeLeaf<TID, TItem> GotoPath(String strPath) {
			TreeLeaf<TID, TItem> flOn = this;
			String[] acNames = strPath.Split(s_acPathSplit);
			foreach (String strName in acNames) {
				flOn = flOn.Children.Find(strName);
				if (flOn == null)
					break;
			}

			return flOn;
		}

		/// <summary>
		/// Empty segments from leading, trailing or doubled separators are skipped. Each remaining
		/// segment is found or created by Children.Add, so existing nodes are kept.
		/// </summary>
		public TreeLeaf<TID, TItem> EnsurePath(String strPath) {
			TreeLeaf<TID, TItem> flOn = this;
			String[] acNames = strPath.Split(s_acPathSplit);
			foreach (String strName in acNames) {
				if (String.IsNullOrEmpty(strName) == false) {
					flOn = flOn.Children.Add(strName);
				}
			}

			return flOn;
		}

		/// <summary>
		/// Lazy, so each node is reached only when the caller asks for the next one.
		/// </summary>
		public IEnumerable<TreeLeaf<TID, TItem>> AllSubItems() {
			// Using an enumerator, so we can enumerate into the future.
			TreeLeafEnumerator<TID, TItem> treeIterator = new TreeLeafEnumerator<TID, TItem>(this);
			while (treeIterator.MoveNext()) {
				yield return treeIterator.Current;
			}
		}

		/// <summary>
		/// The pattern is anchored at both ends, so only a non-empty name made wholly of letters
		/// and digits matches.
		/// </summary>
		public static bool IsValidName(String strName) {
			if (strName.Length > 0) {
				Regex regEx = new Regex(@"^[0-9a-z]+\z", RegexOptions.IgnoreCase | RegexOptions.Compiled);
				return (regEx.IsMatch(strName));
			}

			return false;
		}

		/// <summary>
		/// After this the node has no item and no owner, so Parent is null and ID is default;
		/// callers must take anything keyed by ID before calling it.
		/// </summary>
		internal void _Unlink() {
			if (Object.Equals(_itemWrap, default(TItem)) == false) {
				_UnHookPropertyChanged(_itemWrap);
				_itemWrap = default(TItem);
			}

			_tlcOwner = null;
		}

		/// <summary>
		/// Walks upward to the nearest TreeRoot and returns null when the chain ends without one.
		/// </summary>
		internal TreeRoot<TID, TItem> _GetRootItem() {
			for (TreeLeaf<TID, TItem> flOn = this; flOn != null; flOn = flOn.Parent) {
				if (flOn is TreeRoot<TID, TItem>)
					return flOn as TreeRoot<TID, TItem>;
			}

			return null;
		}


		private void _HookPropertyChanged(TItem tModel) {
			INotifyPropertyChanged iNPC = tModel as INotifyPropertyChanged;
			if (iNPC != null) {
				iNPC.PropertyChanged += _itemWrap_PropertyChanged;
			}
		}

		private void _UnHookPropertyChanged(TItem tModel) {
			INotifyPropertyChanged iNPC = tModel as INotifyPropertyChanged;
			if (iNPC != null) {
				iNPC.PropertyChanged -= _itemWrap_PropertyChanged;
			}
		}

		/// <summary>
		/// Only a change whose property name is exactly "Name" counts as a rename; any other
		/// property raises only a Changed event.
		/// </summary>
		private void _itemWrap_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			TItem tModel = (TItem)sender;

			_tlcOwner._UpdateItem(this, tModel, (e.PropertyName == "Name"));
		}
	}
}
