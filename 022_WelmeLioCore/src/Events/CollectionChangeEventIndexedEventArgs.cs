/*
 * Immutable event data that pairs a CollectionChangeAction (Add, Remove or Refresh) with the index
 * of the item it concerns. Both values are fixed in the constructor and exposed only through
 * read-only properties.
 */
using System;
using System.ComponentModel;

namespace WelmeLio.Core.Events
{
	//-----------------------------------------------------------------
	//-----------------------------------------------------------------
	public class CollectionChangeEventIndexedEventArgs<T>
	{
		readonly CollectionChangeAction	_collectionChangeAction;
		readonly int					_intIndex;
		//-----------------------------------------------------------------
		//-----------------------------------------------------------------
		public CollectionChangeEventIndexedEventArgs (CollectionChangeAction collectionChangeAction, int intIndex)
		{
			_collectionChangeAction = collectionChangeAction;
			// No range check is made, so any int, including a negative one, is stored as given.
			_intIndex = intIndex;
		}
		//-----------------------------------------------------------------
		//-----------------------------------------------------------------
		public CollectionChangeAction ChangeAction
		{
			get
			{
				return (_collectionChangeAction);
			}
		}
		//-----------------------------------------------------------------
		//-----------------------------------------------------------------
		public int Index
		{
			get
			{
				return (_intIndex);
			}
		}
	}
}
