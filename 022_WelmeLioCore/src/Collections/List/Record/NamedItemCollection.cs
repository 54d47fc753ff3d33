using System;
using System.Collections.Generic;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Collections.List.Record.Interface;

namespace WelmeLio.Core.Collections.List.Record
{
	/// <summary>
	/// Sets up a record system that has a Name based off "Name" property (of a "named item") to help
	/// </summary>
	/// <typeparam name="TID"></typeparam>
	/// <typeparam name="TItem"></typeparam>
	public class NamedItemCollection<TID, TItem> : SortedItemCollection<TID, TItem> where TID : IEquatable<TID>
		where TItem : class, IListItem<TID>, INamedItem
	{
		#region Data

		private class ItemNameComparer : IComparer<TItem>
		{
			public int Compare(TItem x, TItem y)
			{
				// Ordinal, case-insensitive, so "abc" and "ABC" sort as equal and the sorted
				// collection places them adjacently.
				return String.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
			}
		}
		#endregion

		#region Property Names
		private const string NameProperty = "Name";
		#endregion

		public NamedItemCollection()
			: base(new ItemNameComparer())
		{

		}

		#region Find Entry
		/// <summary>
		/// Gets the Entry by name
		/// </summary>
		/// <param name="strName"></param>
		/// <returns></returns>
		public TItem this[string strName]
		{
			get { return this._FindByName(strName); }
		}

		/// <summary>
		/// Finds or adds entry by next name in form "name" "name 2" "name 3" ..
		/// </summary>
		/// <param name="strName"></param>
		/// <returns></returns>
		public TItem AddNextName(string strName)
		{
			// AddName returns the existing item if the chosen name is already taken, so this never
			// throws for a duplicate name.
			return this.AddName(this._FindNextName(strName, true));
		}

		/// <summary>
		/// Adds (if needed) a name based on passed in name, if subclass overrides CreateItem. Names must be > 0 in non comma seperated lists
		/// </summary>
		/// <param name="strName"></param>
		/// <returns></returns>
		public TItem AddName(string strName)
		{
			TItem item = this._FindByName(strName);
			if (item == null)
			{
				item = this.CreateItem(strName);
				if (item == null)
				{
					// The base CreateItem returns null, so adding a new name throws until a
					// subclass overrides it.
					throw new ArgumentNullException("CreateItem needs to be overridden and return a valid entry.");
				}
				else
				{
					this._Add(item);
				}
			}
			return item;
		}

		/// <summary>
		/// Adds (if needed) a collection of names (comma seperated), if subclass overrides CreateItem
		/// </summary>
		/// <param name="strNames"></param>
		/// <returns></returns>
		public IEnumerable<TItem> AddNames(string strNames)
		{
			// Every name is split, created and added before this returns; the result lists each
			// item in order.
			string[] astrCategories = strNames.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			List<TItem> lstItems = new List<TItem>();

			int intCount = 0;
			foreach (string strName in astrCategories)
			{
				// Entries are trimmed but not re-checked, so " , a" yields an entry of
				// whitespace-only text that OnEntryEdited accepts as non-empty.
				string strTrimmed = strName.Trim();
				TItem item = this._FindByName(strTrimmed);
				if (item == null)
				{
					item = this.CreateItem(strTrimmed);
					if (item == null)
					{
						throw new ArgumentNullException("CreateItem needs to be overridden and return a valid entry.");
					}
					else
					{
						this._Add(item);
						intCount++;
					}
				}
				lstItems.Add(item);
			}
			return lstItems;
		}

		/// <summary>
		/// Removes the specified name.
		/// </summary>
		/// <param name="strName">Name of the entry to remove.</param>
		public bool RemoveName(string strName)
		{
			int nIndex = this._IndexByName(strName);
			if (nIndex != -1)
			{
				this._RemoveAt(nIndex);
				return true;
			}
			return false;
		}

		public int IndexOfName(string strName)
		{
			return this._IndexByName(strName);
		}

		public bool ContainsName(string strName)
		{
			return !(this._IndexByName(strName) == -1);
		}

		protected virtual TItem CreateItem(string strName)
		{
			return default(TItem);
		}
		#endregion

		#region  On entry edited
		protected override bool OnEntryEdited(TItem item, string strChangedProperty)
		{
			//Do named name stuff here
			if (string.IsNullOrEmpty(strChangedProperty) || strChangedProperty == NameProperty)
			{
				if (string.IsNullOrEmpty(item.Name))
				{
					throw new ArgumentException("An Item cannot have an empty name", NameProperty);
				}

				// Items with the same ID are skipped so an item is not counted as conflicting with
				// itself when its name is rechecked.
				if (this.IndexOf(o => !Equals(item.ID, o.ID) && String.Compare(item.Name, o.Name, StringComparison.OrdinalIgnoreCase) == 0) != -1)
				{
					// Thrown from a PropertyChanged handler on rename, so the new name is already
					// set on the item when the exception surfaces.
					throw new ArgumentException("An Item with name '" + item.Name + "' already exists on the collection", NameProperty);
				}
			}
			return base.OnEntryEdited(item, strChangedProperty);
		}
		#endregion

		#region Helpers
		private TItem _FindByName(string strName)
		{
			return this.Find(o => String.Compare(strName, o.Name, StringComparison.OrdinalIgnoreCase) == 0);
		}

		private int _IndexByName(string strName)
		{
			return this.IndexOf(o => String.Compare(strName, o.Name, StringComparison.OrdinalIgnoreCase) == 0);
		}

		/// <summary>
		/// Finds the next unique name, if name is unique it retutrns it
		/// </summary>
		/// <param name="strName"></param>
		/// <param name="bTryOrigional"></param>
		/// <returns></returns>
		private string _FindNextName(string strName, bool bTryOrigional)
		{
			string strFoundName;
			int nCount;
			if (bTryOrigional)
			{
				// With bTryOrigional true the bare name is tried first and numbering starts at 2:
				// "Tag", then "Tag 2", "Tag 3".
				nCount = 2;
				strFoundName = strName;
			}
			else
			{
				nCount = 1;
				// With bTryOrigional false numbering starts at 1, so the first candidate is "Tag
				// 1".
				strFoundName = string.Format("{0} {1}", strName, nCount++);
			}
			// Each probe is a linear scan, so finding the nth free suffix costs about n times the
			// count.
			while (this.ContainsName(strFoundName))
			{
				strFoundName = string.Format("{0} {1}", strName, nCount++);
			}
			return strFoundName;
		}

		#endregion
	}
}
