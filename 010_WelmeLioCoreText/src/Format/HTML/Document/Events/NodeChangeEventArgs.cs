/*
 * Event payloads for node changes, each with an item and its position in the collection. The
 * cancellable variant lets handlers veto the change through Cancel.
 */
namespace WelmeLio.Core.WEB.Markup.HTML.Document.Events
{
	public class NodeChangeEventEventArgs<T>
		{
		private readonly int _intIndex;
		private readonly T _tItem;

		public NodeChangeEventEventArgs(int intIndex, T tItem)
			{
			_intIndex = intIndex;
			_tItem = tItem;
			}

		public NodeChangeEventEventArgs(T tItem)
			{
			// -1 means no position was supplied.
			_intIndex = -1;
			_tItem = tItem;
			}

		public int Index
			{
			get { return _intIndex; }
			}

		public T Item
			{
			get { return _tItem; }
			}
		}

	public class NodeChangeEventCancellableEventArgs<T>
		{
		private readonly int _intIndex;
		private readonly T _tItem;
		private bool _bCancel;

		public NodeChangeEventCancellableEventArgs(int intIndex, T tItem)
			{
			_intIndex = intIndex;
			_tItem = tItem;
			}

		public NodeChangeEventCancellableEventArgs(T tItem)
			{
			// Same -1 convention as the non-cancellable variant.
			_intIndex = -1;
			_tItem = tItem;
			}

		public int Index
			{
			get { return _intIndex; }
			}

		public T Item
			{
			get { return _tItem; }
			}

		public bool Cancel
			{
			get { return _bCancel; }
			set
				{
				// Cancel can only go from false to true; once a handler sets it, later attempts to
				// clear it are ignored.
				if ((value != _bCancel) && _bCancel == false)
					_bCancel = value;
				}
			}
		}
	}
