/*
 * Carries the node being opened and a leaf collection to TreeLeafOpening subscribers, as raised by
 * the root's _FireLeafOpening. Both values are set once in the constructor and only read
 * afterwards.
 */
using WelmeLio.Core.Collections.Constant;
using WelmeLio.Core.Collections.Tree.Record.Interface;

namespace WelmeLio.Core.MVVM.ViewModelTreeSync.Events;

public class BoundTreeLeafSyncOpeningEventArgs<TID, TModel> where TModel : ITreeItem<TID>
{
   private readonly BoundTreeLeafSync<TID, TModel> _treeLeafOpening;
   private readonly BoundTreeLeafCollectionSync<TID, TModel> _leafCollection;

   public BoundTreeLeafSyncOpeningEventArgs(BoundTreeLeafSync<TID, TModel> treeLeafOpening, BoundTreeLeafCollectionSync<TID, TModel> leafCollection)
   {
      _treeLeafOpening = treeLeafOpening;
      _leafCollection = leafCollection;   
   }

   public BoundTreeLeafSync<TID, TModel> Opening => _treeLeafOpening;
   public BoundTreeLeafCollectionSync<TID, TModel> LeafCollection => _leafCollection;
}
