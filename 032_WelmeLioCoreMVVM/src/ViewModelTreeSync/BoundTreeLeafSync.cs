/*
 * Represents one node of a tree whose children are kept sorted by name; a node either wraps a
 * model or is the root subclass, which has none. A node finds its root by walking Parent links,
 * and the root holds the single selected item and the single editing item. A node's child
 * collection is created on first access, and creating it fires the root's leaf-opening event. When
 * the wrapped model raises a Name change, the owning collection moves the node to its new sorted
 * place. Path methods split names on either directory separator and resolve each segment with
 * Children.Find or Children.Add.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;

using WelmeLio.Core.Collections.Tree.Record.Interface;
using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;
using WelmeLio.Core.MVVM.Interface.DragDrop;
using WelmeLio.Core.MVVM.ViewModelTreeSync.Interface;
using WelmeLio.Core.MVVM.ViewModelTreeSync.Extras;

namespace WelmeLio.Core.MVVM.ViewModelTreeSync
{
	public class BoundTreeLeafSync<TID, TModel> : NotificationObject, IBoundTreeNodeSync<TID, TModel>, IEditableItem, IDropableElement where
		TModel : ITreeItem<TID>
	{
		/// <summary>
		/// Incoming paths may use either separator, while GetPath always joins with the alternate
		/// one.
		/// </summary>
		private readonly static Char[] s_acPathSplit = new Char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
		/// <summary>
		/// Parent is read through this collection's Owner, so a node whose owner was cleared by
		/// _Unlink reports no parent and no root.
		/// </summary>
		private BoundTreeLeafCollectionSync<TID, TModel> _tlcOwner;
		private TModel _itemWrap;
		private String _strName;
		private BoundTreeLeafCollectionSync<TID, TModel> _tlcChildren;
		private Boolean _isExpanded;

		/// <summary>
		/// Root form: it stores the name directly and wraps no model.
		/// </summary>
		protected BoundTreeLeafSync(BoundTreeLeafCollectionSync<TID, TModel> flcOwner, String strRootName)
		{
			_tlcOwner = flcOwner;
			_itemWrap = default;
			_strName = strRootName;
		}

		/// <summary>
		/// The name is copied from the model, and the PropertyChanged hook lets later renames
		/// re-sort this node.
		/// </summary>
		internal BoundTreeLeafSync(BoundTreeLeafCollectionSync<TID, TModel> flcOwner, TModel itemWrap)
		{
			_tlcOwner = flcOwner;
			_itemWrap = itemWrap;
			_strName = itemWrap?.Name;
			_HookPropertyChanged(itemWrap);
		}

		/// <summary>
		/// Identity of the model; the root, which has no model, gives the default identity.
		/// </summary>
		public TID ID => HasItem ? _itemWrap.ID : default(TID);

		public String Name
		{
			get => _strName;
			internal set => _strName = value;
		}

		public String LeafPath => GetPath(true, false);

		public TModel Model => _itemWrap;
		object IBoundTreeNodeSync.Model => _itemWrap;

		/// <summary>
		/// For a reference-type model this is simply "model is not null".
		/// </summary>
		public Boolean HasItem => !Object.Equals(_itemWrap, default(TModel));

		public Boolean IsRoot => this is BoundTreeRootSync<TID, TModel>;
		public BoundTreeLeafSync<TID, TModel> Parent => _tlcOwner?.Owner;

		public BoundTreeLeafCollectionSync<TID, TModel> Children
		{
			get
			{
				// Reading Children, even just to count it, creates the collection and fires the
				// root's leaf-opening event for this node.
				if (_tlcChildren == null)
				{
					_tlcChildren = new BoundTreeLeafCollectionSync<TID, TModel>(this);
					_tlcChildren._LeafOpening();
				}
				return _tlcChildren;
			}
		}

		public virtual Boolean IsExpanded
		{
			get => _isExpanded;
			set
			{
				// Expanding a node also sets IsExpanded on its parent, which repeats up the chain.
				// Collapsing leaves the ancestors as they are.
				if (SetAndNotify(ref _isExpanded, value, nameof(IsExpanded)))
				{
					if (Parent != null && _isExpanded)
					{
						Parent.IsExpanded = true;
					}
				}
			}
		}

		public Boolean IsSelected
		{
			get
			{
				// A detached node reaches no root and reads as not selected.
				BoundTreeRootSync<TID, TModel> fRoot = _GetRootItem();
				return fRoot != null && fRoot.IsItemSelected(this);
			}
			set
			{
				BoundTreeRootSync<TID, TModel> fRoot = _GetRootItem();
				if (fRoot != null && (value || fRoot.IsItemSelected(this)))
				{
					// Selection is a single value kept on the root; clearing it here clears the
					// root's selection only when this node is the selected one.
					fRoot.SetSelectedItem(value ? this : null);
				}
			}
		}

		public Boolean IsEditing
		{
			get
			{
				BoundTreeRootSync<TID, TModel> fRoot = _GetRootItem();
				return fRoot != null && fRoot.IsItemEditing(this);
			}
			set
			{
				BoundTreeRootSync<TID, TModel> fRoot = _GetRootItem();
				if (fRoot != null)
				{
					fRoot.SetEditingItem(value ? this : null);
				}
			}
		}

		/// <summary>
		/// Raised separately because the selection value lives on the root rather than in a field
		/// here.
		/// </summary>
		internal void NotifyIsSelectedChanged()
		{
			RaisePropertyChanged(nameof(IsSelected));
		}

		internal void NotifyIsEditingChanged()
		{
			RaisePropertyChanged(nameof(IsEditing));
		}

		/// <summary>
		/// Counts this node and each ancestor. Example: a direct child of the root gives 2 with the
		/// root and 1 without; the root itself gives 1 or 0.
		/// </summary>
		public Int32 GetDepth(Boolean bIncludeRoot)
		{
			BoundTreeLeafSync<TID, TModel> fCurrent;
			Int32 intDepth;

			intDepth = 0;
			fCurrent = this;
			do
			{
				intDepth++;
				fCurrent = fCurrent.Parent;
			} while (fCurrent != null);

			if (!bIncludeRoot)
			{
				intDepth--;
			}

			return intDepth;
		}

		public String GetPath()
		{
			return GetPath(false, false);
		}

		public String GetPath(Boolean bIncludeRoot)
		{
			return GetPath(false, bIncludeRoot);
		}

		/// <summary>
		/// Example: for node B under root R and A, GetPath(true, false) gives "A/B" and the default
		/// GetPath() gives "A".
		/// </summary>
		public String GetPath(Boolean bIncludeLeaf, Boolean bIncludeRoot)
		{
			StringBuilder sbPath = new StringBuilder();
			foreach (BoundTreeLeafSync<TID, TModel> t in GetPathItems(bIncludeLeaf, bIncludeRoot))
			{
				if (sbPath.Length > 0)
				{
					sbPath.Append(Path.AltDirectorySeparatorChar);
				}
				sbPath.Append(t.Name);
			}
			return sbPath.ToString();
		}

		public IEnumerable<BoundTreeLeafSync<TID, TModel>> GetPathItems(Boolean bIncludeLeaf, Boolean bIncludeRoot)
		{
			Stack<BoundTreeLeafSync<TID, TModel>> stkPath = new Stack<BoundTreeLeafSync<TID, TModel>>();
			BoundTreeLeafSync<TID, TModel> fCurrent;

			// The walk starts at the parent when the leaf itself is excluded.
			fCurrent = bIncludeLeaf ? this : Parent;
			while (fCurrent != null)
			{
				stkPath.Push(fCurrent);
				fCurrent = fCurrent.Parent;
			}

			// This pops the topmost ancestor, which is the root only while the node is still
			// attached.
			if (!bIncludeRoot && stkPath.Count > 0)
			{
				stkPath.Pop(); // Skip root entry.
			}

			while (stkPath.Count > 0)
			{
				yield return stkPath.Pop();
			}
		}

		/// <summary>
		/// Resolves the path relative to this node and returns null at the first missing segment.
		/// An empty path returns this node, which is then selected if selectNode is true.
		/// </summary>
		public BoundTreeLeafSync<TID, TModel> GotoPath(String strPath, Boolean selectNode)
		{
			BoundTreeLeafSync<TID, TModel> fChild = this;

			foreach (String strPart in strPath.Split(s_acPathSplit, StringSplitOptions.RemoveEmptyEntries))
			{
				fChild = fChild.Children.Find(strPart);
				if (fChild == null)
				{
					return null;
				}
				if (selectNode)
				{
					fChild.IsExpanded = true;
				}
			}

			if (selectNode)
			{
				fChild.IsSelected = true;
			}
			return fChild;
		}

		/// <summary>
		/// Returns the deepest node reached along the path. selectNode only expands nodes here and
		/// never selects one.
		/// </summary>
		public BoundTreeLeafSync<TID, TModel> GotoBestPath(String strPath, Boolean selectNode)
		{
			BoundTreeLeafSync<TID, TModel> lastChild;
			BoundTreeLeafSync<TID, TModel> child = lastChild = this;

			foreach (String strPart in strPath.Split(s_acPathSplit, StringSplitOptions.RemoveEmptyEntries))
			{
				child = child.Children.Find(strPart);
				if (child == null)
				{
					return lastChild;
				}
				if (selectNode)
				{
					child.IsExpanded = true;
				}
				lastChild = child;
			}
			return child;
		}

		/// <summary>
		/// Add returns an existing child or creates a sorted new one, so every missing segment is
		/// created in order.
		/// </summary>
		public BoundTreeLeafSync<TID, TModel> EnsurePath(String strPath)
		{
			BoundTreeLeafSync<TID, TModel> child = this;

			foreach (String strPart in strPath.Split(s_acPathSplit, StringSplitOptions.RemoveEmptyEntries))
			{
				if (!String.IsNullOrEmpty(strPart))
				{
					child = child.Children.Add(strPart);
				}
			}
			return child;
		}

		/// <summary>
		/// Tests this node first and then each ancestor in turn, and returns null if none passes.
		/// </summary>
		public BoundTreeLeafSync<TID, TModel> FindParent(Func<BoundTreeLeafSync<TID, TModel>, Boolean> funcFilter)
		{
			BoundTreeLeafSync<TID, TModel> currentParent = this;

			while (currentParent != null && !funcFilter(currentParent))
			{
				currentParent = currentParent.Parent;
			}
			return currentParent;
		}

		public IEnumerable<BoundTreeLeafSync<TID, TModel>> AllSubItems()
		{
			BoundTreeLeafSyncEnumerator<TID, TModel> treeIterator = new BoundTreeLeafSyncEnumerator<TID, TModel>(this);

			while (treeIterator.MoveNext())
			{
				yield return treeIterator.Current;
			}
		}

		/// <summary>
		/// Compares name chains from below the root using the owner's NameComparison. The result is
		/// true when the other node's chain is a prefix of this one's, which includes the same
		/// node. Example: A against A/B matches one of one name, so it is true.
		/// </summary>
		public Boolean IsUnder(BoundTreeLeafSync<TID, TModel> treeLeafAbove)
		{
			if (treeLeafAbove == null)
			{
				return false;
			}

			List<BoundTreeLeafSync<TID, TModel>> lstAbovePath = treeLeafAbove.GetPathItems(true, false).ToList();
			List<BoundTreeLeafSync<TID, TModel>> lstPath = GetPathItems(true, false).ToList();
			Int32 i = 0;
			for (; i < lstAbovePath.Count && i < lstPath.Count; i++)
			{
				if (!String.Equals(lstAbovePath[i].Name, lstPath[i].Name, _tlcOwner.NameComparison))
				{
					break;
				}
			}

			return (i == lstAbovePath.Count);
		}

		/// <summary>
		/// Used after the model's ID changes: it drops the old ID from the root's map and adds this
		/// node under its current ID.
		/// </summary>
		public void ReIndex(TID oldIdentity)
		{
			_tlcOwner._ReindexItem(this, oldIdentity);
		}

		public static Boolean IsValidName(String strName)
		{
			// Throws on null. Only non-empty names made entirely of letters and digits pass.
			if (strName.Length > 0)
			{
				Regex regexTest = new Regex("^[0-9a-z]+\\z", RegexOptions.IgnoreCase | RegexOptions.Compiled);
				return regexTest.IsMatch(strName);
			}
			return false;
		}

		/// <summary>
		/// Afterwards, model renames no longer reach this node, and Parent and _GetRootItem return
		/// null.
		/// </summary>
		internal void _Unlink()
		{
			if (!Object.Equals(_itemWrap, default(TModel)))
			{
				_UnHookPropertyChanged(_itemWrap);
				_itemWrap = default(TModel);
			}
			_tlcOwner = null;
		}

		/// <summary>
		/// Returns null when no root-type node is reached, for example after _Unlink.
		/// </summary>
		internal BoundTreeRootSync<TID, TModel> _GetRootItem()
		{
			BoundTreeLeafSync<TID, TModel> fRoot;

			fRoot = this;
			while (fRoot != null && !(fRoot.IsRoot))
			{
				fRoot = fRoot.Parent;
			}
			return fRoot as BoundTreeRootSync<TID, TModel>;
		}

		/// <summary>
		/// Moves the PropertyChanged hook from the old model to the new one. Name is not updated
		/// here.
		/// </summary>
		internal void _UpdateModel(TModel tItem)
		{
			if (!Object.Equals(_itemWrap, default(TModel)))
			{
				_UnHookPropertyChanged(_itemWrap);
				_itemWrap = default(TModel);
			}

			if (Object.Equals(_itemWrap, default(TModel)))
			{
				_itemWrap = tItem;
				_HookPropertyChanged(_itemWrap);
			}
		}

		private void _HookPropertyChanged(TModel tModel)
		{
			if (tModel is INotifyPropertyChanged inpcItem)
			{
				inpcItem.PropertyChanged += _itemWrap_PropertyChanged;
			}
		}

		private void _UnHookPropertyChanged(TModel tModel)
		{
			if (tModel is INotifyPropertyChanged inpcItem)
			{
				inpcItem.PropertyChanged -= _itemWrap_PropertyChanged;
			}
		}

		/// <summary>
		/// Only Name changes are acted on. The new name is read from the sender, and re-sorting
		/// throws if a sibling already has that name.
		/// </summary>
		private void _itemWrap_PropertyChanged(Object sender, PropertyChangedEventArgs e)
		{
			TModel fItem = (TModel)sender;

			if (e.PropertyName == nameof(BoundTreeLeafSync<TID, TModel>.Name))
			{
				_tlcOwner._RenameItem(this, fItem);
			}
		}
	}
}
