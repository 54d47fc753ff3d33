/*
 * Wraps the single tree leaf that a node-level change concerns; the value is fixed at
 * construction.
 */
namespace WelmeLio.Core.MVVM.ViewModelTree.Events
{
	public class BoundTreeNodeChangeEventArgs<TModel> where
		TModel : Collections.Interfaces.INamedItem
	{
		private readonly BoundTreeLeaf<TModel> _tItem;

		public BoundTreeNodeChangeEventArgs(BoundTreeLeaf<TModel> tItem)
		{
			_tItem = tItem;
		}

		public BoundTreeLeaf<TModel> Item => _tItem;
	}
}
