/*
 * Carries one item of any type as the payload of a node action event.
 */
namespace WelmeLio.Core.WEB.Markup.HTML.Document.Events
{
	public class NodeActionEventEventArgs<T>
		{
		private readonly T _tItem;

		public NodeActionEventEventArgs(T tItem)
			{
			_tItem = tItem;
			}

		public T Item
			{
			get { return _tItem; }
			}
		}
}
