/*
 * Describes one change to a bound tree for subscribers: the kind of change, the leaf it concerns
 * and up to two indexes. Each constructor decides how many indexes are meaningful, and any index
 * it is not given is stored as -1.
 */
using System;

using WelmeLio.Core.Collections.Constant;

namespace WelmeLio.Core.MVVM.ViewModelTree.Events
{
	public class BoundTreeChangeEventArgs<TModel> where
		TModel : Collections.Interfaces.INamedItem
	{
		private readonly CollectionChangeAction _collectionChangeAction;
		private readonly BoundTreeLeaf<TModel> _treeLeaf;
		private readonly Int32 _intOldIndex;
		private readonly Int32 _intIndex;

		/// <summary>
		/// No-position form, so both OldIndex and Index read -1.
		/// </summary>
		public BoundTreeChangeEventArgs(CollectionChangeAction collectionChangeAction, BoundTreeLeaf<TModel> treeLeafParent)
		{
			_collectionChangeAction = collectionChangeAction;
			_treeLeaf = treeLeafParent;
			_intOldIndex = -1;
			_intIndex = -1;
		}

		public BoundTreeChangeEventArgs(CollectionChangeAction collectionChangeAction, BoundTreeLeaf<TModel> treeLeaf, Int32 intIndex)
		{
			_collectionChangeAction = collectionChangeAction;
			_treeLeaf = treeLeaf;
			_intOldIndex = -1;
			_intIndex = intIndex;
		}

		/// <summary>
		/// Move form: OldIndex is where the leaf was and Index is where it now sits.
		/// </summary>
		public BoundTreeChangeEventArgs(CollectionChangeAction collectionChangeAction, BoundTreeLeaf<TModel> treeLeaf, Int32 intOldIndex, Int32 intIndex)
		{
			_collectionChangeAction = collectionChangeAction;
			_treeLeaf = treeLeaf;
			_intOldIndex = intOldIndex;
			_intIndex = intIndex;
		}

		public CollectionChangeAction ChangeAction => _collectionChangeAction;
		public BoundTreeLeaf<TModel> Item => _treeLeaf;
		public Int32 OldIndex => _intOldIndex;
		public Int32 Index => _intIndex;
	}
}
