/*
 * Holds an ordered list of Filter objects in an ArrayList and keeps each item's _Owner pointing at
 * this collection while it is a member. Every insert, set and remove goes through a pair of hooks:
 * an OnX call before the list changes and an OnXComplete call after it. The Complete hooks set or
 * clear _Owner and increment the version counter. The filters and an accept flag can be serialized
 * as their expression strings and rebuilt as new Filter objects.
 */
namespace WelmeLio.Core.IO.FileSystem
{
	using System;
	using System.Runtime.Serialization;
	using System.Collections;

	[Serializable]
	public class FilterCollection : IList, ISerializable
	{
		#region Internals

		//	Variables.
		private ArrayList alContainer;
		/// <summary>
		/// Flag chosen at construction and passed on to collections made by GetRange. It is true
		/// when the public constructor is used.
		/// </summary>
		private bool bAccept;
		/// <summary>
		/// Counts changes made through the hooks and through OnItemChanged. It is not serialized,
		/// so a deserialized collection starts from the number of filters re-added.
		/// </summary>
		private int nVersion;


		//	Constructor.
		public FilterCollection() : this(true)
		{
		}
		internal FilterCollection(bool bAccept)
		{
			this.alContainer = new ArrayList();

			this.bAccept = bAccept;
		}
		/// <summary>
		/// Adopts an existing ArrayList as storage without running any insert hook, so the items'
		/// _Owner values are not changed.
		/// </summary>
		private FilterCollection(object objContainer, bool bAccept)
		{
			this.alContainer = (ArrayList)objContainer;

			this.bAccept = bAccept;
		}
		/// <summary>
		/// Reads back the layout written by GetObjectData: one "Accept" entry plus one "Filter_N"
		/// string per item. That is why the loop stops at MemberCount-1. For example, 4 members
		/// yield Filter_0 to Filter_2. Items go through Add, so they get this collection as owner
		/// and bump the version.
		/// </summary>
		private FilterCollection(SerializationInfo info, StreamingContext context)
		{
			this.bAccept = info.GetBoolean("Accept");
			this.alContainer = new ArrayList();
			
			string strItemKey = "";
			for(int nIndex = 0; nIndex < info.MemberCount-1; nIndex++)
			{
				strItemKey = String.Format("Filter_{0}", nIndex);
				this.Add(new Filter(info.GetString(strItemKey)));
			}
		}
		/// <summary>
		/// Filters are stored by Expression only, under keys numbered from 0 in enumeration order.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			int nIndex = 0;
			info.AddValue("Accept", this.bAccept);
			
			string strItemKey = "";
			foreach(Filter filtItem in this)
			{
				strItemKey = String.Format("Filter_{0}", nIndex);
				info.AddValue(strItemKey, filtItem.Expression);
				nIndex++;
			}
		}


		//	Properties.
		public int Version
		{
			get
			{
				return this.nVersion;
			}
		}
		internal bool _Accept
		{
			get
			{
				return this.bAccept;
			}
		}

		#endregion

		#region Extensions

		//	Properties
		public int Capacity
		{
			get
			{
				return this.alContainer.Capacity;
			}
			set
			{
				this.alContainer.Capacity = value;
			}
		}


		//	Methods.
		public void AddRange(ICollection c)
		{
			// validate parameters
			if(c == null)
				throw new ArgumentNullException("c", "Argument null.");


			// Copying to an array first means passing this collection itself does not change what
			// is being read. An element that is not a Filter makes the copy throw before anything
			// is added.
			Filter[] filtItems = ICollectionToArray(c);
			foreach(Filter filtItem in filtItems)
				this.Add(filtItem);
		}
		public FilterCollection GetRange(int index, int count)
		{
			// ArrayList.GetRange returns a view over the source list, so the new collection shares
			// storage with this one. Its items keep their current _Owner.
			return new FilterCollection(this.alContainer.GetRange(index, count), this.bAccept);
		}
		public void InsertRange(int index, ICollection c)
		{
			// validate parameters
			if(c == null)
				throw new ArgumentNullException("c", "Argument null.");
			

			// The index advances after each insert so the input order is kept. Inserting [a,b] at
			// 1 into [x,y] gives [x,a,b,y].
			Filter[] filtItems = ICollectionToArray(c);
			foreach(Filter filtItem in filtItems)
			{
				this.Insert(index, filtItem);
				index++;
			}
		}
		public int LastIndexOf(Filter value)
		{
			return this.alContainer.LastIndexOf(value);
		}
		public int LastIndexOf(Filter value, int startIndex)
		{
			return this.alContainer.LastIndexOf(value, startIndex);
		}
		public int LastIndexOf(Filter value, int startIndex, int count)
		{
			return this.alContainer.LastIndexOf(value, startIndex, count);
		}
		public void RemoveRange(int index, int count)
		{
			// validate parameters
			if(index < 0 || count < 0)
				throw new ArgumentOutOfRangeException(index < 0 ? "index" : "count", "Argument out of range.");
			// Rejects ranges that run past the end. With Count 5, index 3 and count 3, 5-3=2 is
			// less than 3, so it throws.
			if(this.alContainer.Count - index < count)
				throw new ArgumentException("Argument invalid offset.");
			
			// remove filters
			while (count > 0)
			{
				// Removes from the last index backward so lower indices stay valid, and each item
				// passes through RemoveAt and its hooks. With index 2 and count 3, it removes 4,
				// 3, then 2.
				this.RemoveAt(index + count - 1);
				count--;
			}
		}
		public void Reverse()
		{
			this.alContainer.Reverse();
		}
		public void Reverse(int index, int count)
		{
			this.alContainer.Reverse(index, count);
		}
		public void SetRange(int index, ICollection c)
		{
			// validate parameters
			if(c == null)
				throw new ArgumentNullException("c", "Argument null.");

			// add filters
			Filter[] filtItems = ICollectionToArray(c);
			foreach(Filter filtItem in filtItems)
			{
				// Overwrites existing slots and appends once past the end. With Count 3, index 2
				// and three items, slot 2 is replaced and two items are added.
				if(index < this.alContainer.Count)
					this[index] = filtItem;
				else
					this.Add(filtItem);
				index++;
			}
		}
		public void Sort()
		{
			this.alContainer.Sort();
		}
		public void Sort(IComparer comparer)
		{
			this.alContainer.Sort(comparer);
		}
		public void Sort(int index, int count, IComparer comparer)
		{
			this.alContainer.Sort(index, count, comparer);
		}
		public Filter[] ToArray()
		{
			Filter[] filtArray;
			object[] oArray = this.alContainer.ToArray();
			filtArray = new Filter[oArray.Length];
			// Array.CopyTo casts each element into the typed Filter array.
			oArray.CopyTo(filtArray, 0);
			return filtArray;
		}
		public void TrimToSize()
		{
			this.alContainer.TrimToSize();
		}
		protected virtual void OnClear()
		{
			// Detaches every current item before the list is emptied, since no per-item remove
			// hook runs on Clear.
			foreach(Filter filtItem in this.alContainer)
				filtItem._Owner = null;

			//	Increase version.
			this.nVersion++;
		}
		protected virtual void OnClearComplete()
		{
		}
		protected virtual void OnInsert(int index, Filter value)
		{
		}
		/// <summary>
		/// Marks the new member as owned by this collection.
		/// </summary>
		protected virtual void OnInsertComplete(int index, Filter value)
		{
			value._Owner = this;
			
			//	Increase version.
			this.nVersion++;
		}
		protected virtual void OnRemove(int index, Filter value)
		{
		}
		/// <summary>
		/// Detaches the removed item and records the change.
		/// </summary>
		protected virtual void OnRemoveComplete(int index, Filter value)
		{
			value._Owner = null;

			//	Increase version.
			this.nVersion++;
		}
		protected virtual void OnSet(int index, Filter value)
		{
		}
		protected virtual void OnSetComplete(int index, Filter value)
		{
			value._Owner = this;
			
			//	Increase version.
			this.nVersion++;
		}
		/// <summary>
		/// Lets a member report its own change so that Version also reflects edits inside items.
		/// </summary>
		internal void OnItemChanged(Filter filtChange)
		{
			//	Increase version.
			this.nVersion++;
		}

		#endregion

		#region IList Members

		//	Properties
		public Filter this[int index]
		{
			get
			{
				return (Filter)this.alContainer[index];
			}
			set
			{
				this.OnSet(index, value);
				// Runs the set hooks, so the new item gets this collection as owner. The replaced
				// item's _Owner is left as it was.
				this.alContainer[index] = (Filter)value;
				this.OnSetComplete(index, value);
			}
		}
		
		//	Methods.
		public int Add(Filter value)
		{
			this.OnInsert(this.alContainer.Count, value);
			int nIndex = this.alContainer.Add((Filter)value);
			this.OnInsertComplete(nIndex, value);
			return nIndex;
		}
		public bool Contains(Filter value)
		{
			return this.alContainer.Contains((Filter)value);
		}
		public int IndexOf(Filter value)
		{
			return this.alContainer.IndexOf((Filter)value);
		}
		public void Insert(int index, Filter value)
		{
			this.OnInsert(index, value);
			this.alContainer.Insert(index, value);
			this.OnInsertComplete(index, value);
		}
		public void Remove(Filter value)
		{
			// Located with the ArrayList's equality-based search, and the first match is the one
			// removed.
			int nIndex = this.IndexOf((Filter)value);
			this.OnRemove(nIndex, value);
			this.alContainer.RemoveAt(nIndex);
			this.OnRemoveComplete(nIndex, value);
		}


		//	Properties.
		public bool IsFixedSize
		{
			get
			{
				return this.alContainer.IsFixedSize;
			}
		}
		public bool IsReadOnly
		{
			get
			{
				return this.alContainer.IsReadOnly;
			}
		}
		object IList.this[int index]
		{
			get
			{
				return this.alContainer[index];
			}
			set
			{
				// The untyped IList members accept only Filter and throw InvalidCastException for
				// anything else, including null.
				if(value is Filter)
				{
					this.OnSet(index, (Filter)value);
					this.alContainer[index] = value;
					this.OnSetComplete(index, (Filter)value);
				}
				else
					throw new InvalidCastException();
			}
		}
		

		//	Methods.
		int IList.Add(object value)
		{
			if(value is Filter)
			{
				this.OnInsert(this.alContainer.Count, (Filter)value);
				int nIndex = this.alContainer.Add(value);
				this.OnInsertComplete(nIndex, (Filter)value);
				return nIndex;
			}
			else
				throw new InvalidCastException();
		}
		public void Clear()
		{
			this.OnClear();
			this.alContainer.Clear();
			this.OnClearComplete();
		}
		bool IList.Contains(object value)
		{
			if(value is Filter)
				return this.alContainer.Contains(value);
			else
				throw new InvalidCastException();
		}
		int IList.IndexOf(object value)
		{
			if(value is Filter)
				return this.alContainer.IndexOf(value);
			else
				throw new InvalidCastException();
		}
		void IList.Insert(int index, object value)
		{
			if(value is Filter)
			{
				this.OnInsert(index, (Filter)value);
				this.alContainer.Insert(index, value);
				this.OnInsertComplete(index, (Filter)value);
			}
			else
				throw new InvalidCastException();
		}
		void IList.Remove(object value)
		{
			if(value is Filter)
			{
				int nIndex = ((IList)this).IndexOf(value);
				this.OnRemove(nIndex, (Filter)value);
				this.alContainer.RemoveAt(nIndex);
				this.OnRemoveComplete(nIndex, (Filter)value);
			}
			else
				throw new InvalidCastException();
		}
		public void RemoveAt(int index)
		{
			// The item is read before removal so that the hooks can still receive it afterward.
			Filter value = (Filter)this[index];
			this.OnRemove(index, value);
			this.alContainer.RemoveAt(index);
			this.OnRemoveComplete(index, value);
		}

		#endregion
		
		#region ICollection Members

		//	Methods.
		public void CopyTo(Filter[] array, int index)
		{
			this.alContainer.CopyTo(array, index);
		}


		//	Properties.
		public int Count
		{
			get
			{
				return this.alContainer.Count;
			}
		}
		public bool IsSynchronized
		{
			get
			{
				return this.alContainer.IsSynchronized;
			}
		}
		public object SyncRoot
		{
			get
			{
				return this.alContainer.SyncRoot;
			}
		}


		//	Methods.
		void ICollection.CopyTo(Array array, int index)
		{
			this.alContainer.CopyTo(array, index);
		}

		#endregion
		
		#region IEnumerable Members

		//	Methods.
		IEnumerator IEnumerable.GetEnumerator()
		{
			return new Enumerator(this);
		}

		#endregion
		
		#region Extra Classes

		/// <summary>
		/// Wraps the ArrayList's own enumerator and adds a typed Current. Moving, resetting and
		/// change detection come from the wrapped enumerator.
		/// </summary>
		internal class Enumerator : IEnumerator
		{
			#region Constructors

			internal Enumerator(FilterCollection colParent)
			{
				this.colParent = colParent;
				this.ieWrapped = this.colParent.alContainer.GetEnumerator();
			}

			#endregion

			#region Variables & Properties

			private FilterCollection	colParent;
			private IEnumerator			ieWrapped;
			
			#endregion

			#region Value Methods

			public Filter Current
			{
				get
				{
					return (Filter)this.ieWrapped.Current;
				}
			}
			object IEnumerator.Current
			{
				get
				{
					return this.ieWrapped.Current;
				}
			}

			#endregion

			#region IEnumerator Members

			// Methods.
			public bool MoveNext()
			{
				return this.ieWrapped.MoveNext();
			}
			public void Reset()
			{
				this.ieWrapped.Reset();
			}

			#endregion
		}

		#endregion

		#region Helpers

		private Filter[] ICollectionToArray(ICollection c)
		{
			// The array is sized from c.Count, which CopyTo relies on filling exactly from offset
			// 0.
			Filter[] filtItems = new Filter[c.Count];
			c.CopyTo(filtItems, 0);
			return filtItems;
		}

		#endregion
	}
}
