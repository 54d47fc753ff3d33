/*
 * Pairs the leaf that is opening with a child collection and hands both to opening-event
 * subscribers in one object; neither value can change after construction.
 */
namespace WelmeLio.Core.MVVM.ViewModelTree.Events
{
	public class BoundTreeLeafOpeningEventArgs<TModel> where
		TModel : Collections.Interfaces.INamedItem
	{
		private readonly BoundTreeLeaf<TModel> _treeLeafOpening;
		private readonly BoundTreeLeafCollection<TModel> _leafCollection;

		public BoundTreeLeafOpeningEventArgs(BoundTreeLeaf<TModel> treeLeafOpening, BoundTreeLeafCollection<TModel> leafCollection)
		{
			_treeLeafOpening = treeLeafOpening;
			_leafCollection = leafCollection;
		}

		public BoundTreeLeaf<TModel> Opening => _treeLeafOpening;
		public BoundTreeLeafCollection<TModel> LeafCollection => _leafCollection;
	}
}
