/*
 * Acts as the root node of a bound tree and holds the state its nodes share: a flat dictionary
 * from ID to node, the one selected node, the one node being edited, and a nesting counter for
 * removals. Nodes enter and leave the dictionary through the internal map methods, so LocateID
 * finds any mapped node in one lookup instead of walking the tree. Selection and edit changes go
 * through SetSelectedItem and SetEditingItem, which notify the old and new node and raise the
 * root's events. Remove and RemoveNot find nodes by ID in the dictionary and detach each one from
 * its parent's Children.
 */
using WelmeLio.Core.Collections.Constant;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;
using WelmeLio.Core.MVVM.ViewModelTreeSync.Events;
using WelmeLio.Core.MVVM.ViewModelTreeSync.Interface;
using WelmeLio.Core.Collections.Tree.Record.Interface;
using System.Collections.Generic;

namespace WelmeLio.Core.MVVM.ViewModelTreeSync;

/// <summary>
/// Subclasses must supply Load and may override CreateItem and IsEmptyIdentity; TModel must be an
/// ITreeItem keyed by TID.
/// </summary>
public abstract class BoundTreeRootSync<TID, TModel> : BoundTreeLeafSync<TID, TModel>, IBoundTreeRootSync<TID, TModel>, IEnumerable<BoundTreeLeafSync<TID, TModel>> where TModel : ITreeItem<TID>
{
   /// <summary>
   /// Maps an ID to its node for every node passed to _ItemMapAdd whose ID IsEmptyIdentity accepts;
   /// IDs must be unique, since Dictionary.Add throws on a repeat.
   /// </summary>
   private readonly Dictionary<TID, BoundTreeLeafSync<TID, TModel>> _dictFlatStore = new Dictionary<TID, BoundTreeLeafSync<TID,TModel>>();
   /// <summary>
   /// Set by the constructor; in this class it is only exposed through NameComparison.
   /// </summary>
   private readonly System.StringComparison _stringComparison;
   /// <summary>
   /// Nesting depth of open _StartRemove calls; zero when no removal is in progress.
   /// </summary>
   private int _intDeleteDepth;
   /// <summary>
   /// The single selected node, or null; changed through SetSelectedItem so that both nodes are
   /// notified.
   /// </summary>
   private BoundTreeLeafSync<TID, TModel> _treeItemSelected;
   /// <summary>
   /// The single node in edit mode, or null; changed through SetEditingItem.
   /// </summary>
   private BoundTreeLeafSync<TID, TModel> _treeItemEditing;

   #region Construction and Destruction

   /// <summary>
   /// Both constructors pass null as the base's first argument and differ only in whether the root
   /// is built from a name or from a model.
   /// </summary>
   protected BoundTreeRootSync(string strRootName, System.StringComparison stringComparison) : base(null, strRootName)
   {
      _stringComparison = stringComparison;
   }
   protected BoundTreeRootSync(TModel tModel, System.StringComparison stringComparison) : base(null, tModel)
   {
      _stringComparison = stringComparison;
   }

   #endregion //Construction and Destruction

   #region Public Properties

   public System.StringComparison NameComparison => _stringComparison;
   public BoundTreeLeafSync<TID, TModel>  SelectedNode
   {
      get => _treeItemSelected;
      set => SetSelectedItem(value);
   }

   #endregion //Public Properties

   #region Public Methods

   /// <summary>
   /// Yields only the root itself and not its descendants, so enumeration gives a one-item
   /// sequence; BoundTreeLeafSyncEnumerator is the type that walks descendants.
   /// </summary>
   public IEnumerator<BoundTreeLeafSync<TID, TModel>> GetEnumerator()
   {
      yield return this;
   }

   System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
   {
      yield return this;
   }

   /// <summary>
   /// Returns the root for the default ID (for example 0 when TID is int), otherwise the mapped
   /// node, or null when the ID is not mapped.
   /// </summary>
   public BoundTreeLeafSync<TID, TModel> LocateID(TID tID)
   {
      return _ResolveItemID(tID);
   }

   /// <summary>
   /// The base version returns default(TModel), which is null when TModel is a reference type.
   /// </summary>
   public virtual TModel CreateItem(BoundTreeLeafSync<TID,TModel> treeLeafParent, string strName)
   {
      return default(TModel);
   }

   /// <summary>
   /// Returning true keeps an ID out of the dictionary in _ItemMapAdd and turns both _ItemMapRemove
   /// overloads into no-ops; the base version rejects no ID.
   /// </summary>
   public virtual bool IsEmptyIdentity(TID id)
   {
      return false;
   }

   public abstract void Load(IEnumerable<TModel> enumItems, System.Action<TModel, TModel> actionUpdate);

   #endregion //Public Methods

   
   #region Events

   /// <summary>
   /// Each public event wraps a private backing event; the On and _Fire methods invoke these fields
   /// directly and do nothing when there are no subscribers.
   /// </summary>
   private event BoundTreeNodeSyncChangeEventDelegate<TID, TModel> _evntNodeCurrentChanged;
   public event BoundTreeNodeSyncChangeEventDelegate<TID, TModel> CurrentNodeChanged
   {
      add => _evntNodeCurrentChanged += value;
      remove => _evntNodeCurrentChanged -= value;
   }
   /// <summary>
   /// Raised after the selection field is set and both nodes are notified; item is null when the
   /// selection is cleared.
   /// </summary>
   protected virtual void OnCurrentNodeChanged(BoundTreeLeafSync<TID, TModel> item)
   {
      if(_evntNodeCurrentChanged != null) {
         _evntNodeCurrentChanged(this, new BoundTreeNodeSyncChangeEventArgs<TID,TModel>(item));
      }
   }
   private event BoundTreeNodeSyncChangeEventDelegate<TID, TModel> _evntBeginEdit;
   public event BoundTreeNodeSyncChangeEventDelegate<TID, TModel> BeginEdit
   {
      add => _evntBeginEdit += value;
      remove => _evntBeginEdit -= value;
   }
   protected virtual void OnBeginEdit(BoundTreeLeafSync<TID, TModel> item)
   {
      if (_evntBeginEdit != null)
      {
         _evntBeginEdit(this, new BoundTreeNodeSyncChangeEventArgs<TID, TModel>(item));
      }
   }
   private event BoundTreeNodeSyncChangeEventDelegate<TID, TModel> _evntEndEdit;
   public event BoundTreeNodeSyncChangeEventDelegate<TID, TModel> EndEdit
   {
      add => _evntEndEdit += value;
      remove => _evntEndEdit -= value;
   }
   protected virtual void OnEndEdit(BoundTreeLeafSync<TID, TModel> item)
   {
      if (_evntEndEdit != null)
      {
         _evntEndEdit(this, new BoundTreeNodeSyncChangeEventArgs<TID, TModel>(item));
      }
   }
   private event BoundTreeSyncChangeEventDelegate<TID, TModel> _eventTreeChanged;
   public event BoundTreeSyncChangeEventDelegate<TID, TModel> TreeChanged
   {
      add => _eventTreeChanged += value;
      remove => _eventTreeChanged -= value;
   }
   private event BoundTreeLeafSyncOpeningEventDelegate<TID, TModel> _eventTreeLeafOpening;
   public event BoundTreeLeafSyncOpeningEventDelegate<TID, TModel> TreeLeafOpening
   {
      add => _eventTreeLeafOpening += value;
      remove => _eventTreeLeafOpening -= value;
   }

   #endregion //Events

   #region Internal Methods

   /// <summary>
   /// Expands nodes whose depth is below intNumLayers and collapses all others, with the root at
   /// depth 0; for example 2 expands the root and its children, and 0 collapses the root too.
   /// </summary>
   public void ExpandFirstLayers(int intNumLayers)
   {
      _ExpandLayer(intNumLayers, 0, this);
   }

   /// <summary>
   /// Recurses into every node, so IsExpanded is set across the whole tree and not only in the
   /// first layers.
   /// </summary>
   private void _ExpandLayer(int intNumLayers, int intDepth, BoundTreeLeafSync<TID, TModel> treeItemOwner)
   {
      treeItemOwner.IsExpanded = intDepth < intNumLayers;

      foreach (BoundTreeLeafSync<TID, TModel> item in treeItemOwner.Children)
      {
         _ExpandLayer(intNumLayers,  intDepth + 1, item);
      }
   }

   /// <summary>
   /// Clears IsEditing on the node being edited and reports whether there was such a node; the
   /// field itself is not reset here.
   /// </summary>
   public bool StopEdit()
   {
      if(_treeItemEditing != null)
      {
         _treeItemEditing.IsEditing = false;
         return true;
      }
      return false;
   }

   /// <summary>
   /// Detaches the mapped nodes whose IDs are in setIDs and returns the number collected; a null
   /// set removes nothing and returns 0.
   /// </summary>
   public int Remove(HashSet<TID> setIDs)
   {
      if (setIDs == null)
      {
         return 0;
      }

      // Matches are collected first and removed afterwards, so the dictionary is not changed while
      // it is being enumerated.
      int count = 0; 
      Queue<BoundTreeLeafSync<TID, TModel>> queueFound = new Queue<BoundTreeLeafSync<TID, TModel>>();
      foreach(KeyValuePair<TID, BoundTreeLeafSync<TID, TModel>> keyTree in _dictFlatStore)
      {
         if (setIDs.Contains(keyTree.Key))
         {
            queueFound.Enqueue(keyTree.Value);
         }
      }

      while(queueFound.Count > 0)
      {
         BoundTreeLeafSync<TID, TModel> treeRemove = queueFound.Dequeue();
         // Skips a node that is no longer mapped when it is dequeued; a node with no Parent is
         // left in place. Nodes are removed from their parent's Children by Name, and count grows
         // for every collected node either way.
         if (_dictFlatStore.ContainsKey(treeRemove.ID))
         {
            treeRemove.Parent?.Children.Remove(treeRemove.Name);
         }
         count++;
      }

      return count;
   }

   /// <summary>
   /// Mirror of Remove; for example, setIDs {1,2} over mapped IDs {1,2,3,4} collects 3 and 4 and
   /// returns 2.
   /// </summary>
   public int RemoveNot(HashSet<TID> setIDs)
   {
      if (setIDs == null)
      {
         return 0;
      }

      int count = 0;
      Queue<BoundTreeLeafSync<TID, TModel>> queueFound = new Queue<BoundTreeLeafSync<TID, TModel>>();
      foreach (KeyValuePair<TID, BoundTreeLeafSync<TID, TModel>> keyTree in _dictFlatStore)
      {
         if (!setIDs.Contains(keyTree.Key))
         {
            queueFound.Enqueue(keyTree.Value);
         }
      }

      while (queueFound.Count > 0)
      {
         BoundTreeLeafSync<TID, TModel> treeRemove = queueFound.Dequeue();
         if (_dictFlatStore.ContainsKey(treeRemove.ID))
         {
            treeRemove.Parent?.Children.Remove(treeRemove.Name);
         }
         count++;
      }

      return count;
   }

   internal bool IsItemSelected(BoundTreeLeafSync<TID, TModel> treeItemSelected)
   {
      return _treeItemSelected == treeItemSelected;
   }

   /// <summary>
   /// The field is updated before either node is notified, so IsItemSelected already reflects the
   /// new selection when the old node reports its change; assigning the current node again does
   /// nothing.
   /// </summary>
   internal void SetSelectedItem(BoundTreeLeafSync<TID, TModel> treeItemSelected)
   {
      if (_treeItemSelected != treeItemSelected)
      {
         BoundTreeLeafSync<TID, TModel> treeItemSelectedOld = _treeItemSelected;
         _treeItemSelected = treeItemSelected;
         if (treeItemSelectedOld != null)
         {
            treeItemSelectedOld.NotifyIsSelectedChanged();
         }
         if (_treeItemSelected != null)
         {
            _treeItemSelected.NotifyIsSelectedChanged();
         }

         OnCurrentNodeChanged(_treeItemSelected);
      }
   }

   internal bool IsItemEditing(BoundTreeLeafSync<TID, TModel> treeItemEditing)
   {
      return _treeItemEditing == treeItemEditing;
   }

   /// <summary>
   /// Follows the same order as SetSelectedItem: EndEdit and the notification for the old node come
   /// before BeginEdit and the notification for the new one.
   /// </summary>
   internal void SetEditingItem(BoundTreeLeafSync<TID, TModel> treeItemEditing)
   {
      if (_treeItemEditing != treeItemEditing)
      {
         BoundTreeLeafSync<TID, TModel> treeItemEditingOld = _treeItemEditing;
         _treeItemEditing = treeItemEditing;
         if (treeItemEditingOld != null)
         {
            OnEndEdit(treeItemEditingOld);
            treeItemEditingOld.NotifyIsEditingChanged();
         }
         if (_treeItemEditing != null)
         {
            OnBeginEdit(_treeItemEditing);
            _treeItemEditing.NotifyIsEditingChanged();
         }
      }
   }

   /// <summary>
   /// Returns true only for the outermost call, when the depth goes from 0 to 1.
   /// </summary>
   internal bool _StartRemove()
   {
      _intDeleteDepth++;
      return _intDeleteDepth == 1;
   }
   /// <summary>
   /// Returns true when the last open call is closed; more end calls than start calls throw
   /// ApplicationException.
   /// </summary>
   internal bool _EndRemove()
   {
      _intDeleteDepth--;
      if (_intDeleteDepth < 0)
      {
         throw new System.ApplicationException("Start and end delete calls uneven.");
      }
      return _intDeleteDepth == 0;
   }

   /// <summary>
   /// A default ID (0, or null when TID is a reference type) stands for the root; any other ID is
   /// looked up in the flat dictionary.
   /// </summary>
   internal BoundTreeLeafSync<TID, TModel> _ResolveItemID(TID tID)
   {
      if (System.Object.Equals(tID, default(TID)))
      {
         return this;
      }
      return ResolveID(tID);
   }

   internal void _ItemMapAdd(BoundTreeLeafSync<TID, TModel> treeLeafItem)
   {
      if (IsEmptyIdentity(treeLeafItem.ID))
      {
         return;
      }

      _dictFlatStore.Add(treeLeafItem.ID, treeLeafItem);
   }

   /// <summary>
   /// Removing an ID that is not mapped changes nothing, because Dictionary.Remove just returns
   /// false.
   /// </summary>
   internal void _ItemMapRemove(TID identity)
   {
      if (IsEmptyIdentity(identity))
      {
         return;
      }
      _dictFlatStore.Remove(identity);
   }
   internal void _ItemMapRemove(BoundTreeLeafSync<TID, TModel> treeLeafItem)
   {
      if (IsEmptyIdentity(treeLeafItem.ID))
      {
         return;
      }

      _dictFlatStore.Remove(treeLeafItem.ID);
   }
   /// <summary>
   /// Passes the opening node and its leaf collection to TreeLeafOpening subscribers.
   /// </summary>
   internal void _FireLeafOpening(BoundTreeLeafSync<TID, TModel> treeLeafOpening, BoundTreeLeafCollectionSync<TID,TModel> leafCollection)
   {
      if (_eventTreeLeafOpening != null)
      {
         BoundTreeLeafSyncOpeningEventArgs<TID, TModel> args = new BoundTreeLeafSyncOpeningEventArgs<TID, TModel>(treeLeafOpening, leafCollection);
         _eventTreeLeafOpening(this, args);
      }
   }
   /// <summary>
   /// The three overloads differ only in the indexes they pass on; any index left out reaches the
   /// event args as -1.
   /// </summary>
   internal void _FireChangeEvent(CollectionChangeAction changeAction, BoundTreeLeafSync<TID, TModel> treeLeaftreeLeaf)
   {
      if(_eventTreeChanged != null)
      {
         _eventTreeChanged(this, new BoundTreeSyncChangeEventArgs<TID, TModel>(changeAction, treeLeaftreeLeaf));
      }
   }
   internal void _FireChangeEvent(CollectionChangeAction changeAction, BoundTreeLeafSync<TID, TModel> treeLeaftreeLeaf, int intIndex)
   {
      if (_eventTreeChanged != null)
      {
         _eventTreeChanged(this, new BoundTreeSyncChangeEventArgs<TID, TModel>(changeAction, treeLeaftreeLeaf, intIndex));
      }
   }
   internal void _FireChangeEvent(CollectionChangeAction changeAction, BoundTreeLeafSync<TID, TModel> treeLeaftreeLeaf, int intOldIndex, int intNewIndex)
   {
      if(_eventTreeChanged != null)
      {
         _eventTreeChanged(this, new BoundTreeSyncChangeEventArgs<TID, TModel>(changeAction, treeLeaftreeLeaf, intOldIndex, intNewIndex));
      }
   }

   #endregion //Internal Methods

   #region Private Methods

   /// <summary>
   /// TryGetValue leaves tree null on a miss, so an unmapped ID returns null instead of throwing.
   /// </summary>
   private BoundTreeLeafSync<TID, TModel> ResolveID(TID tID)
   {
      BoundTreeLeafSync<TID, TModel> tree = null;
      _dictFlatStore.TryGetValue(tID, out tree);
      return tree;
   }

   #endregion //Private Methods
}
