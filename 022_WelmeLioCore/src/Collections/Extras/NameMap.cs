/*
 * Maps a fixed From name to a settable To name that starts empty. Ordering compares From
 * ordinally, ignoring case, against another NameMap or a plain string, so a sorted list can be
 * searched by name.
 */
using System;

namespace WelmeLio.Core.Collections.Extras
{
	public class NameMap : IComparable
	{
		readonly string _strFrom;
		string _strTo = String.Empty;

		public NameMap(string strName)
		{
			this._strFrom = strName;
		}

		public string From
		{
			get{ return this._strFrom; }
		}
		
		public string To
		{
			get{ return this._strTo; }
			set{ this._strTo = value; }
		}

		int IComparable.CompareTo(object obj)
		{
			NameMap nmMatch = obj as NameMap;
			
			if (nmMatch != null)
			{
				return String.Compare(this._strFrom, nmMatch._strFrom, StringComparison.OrdinalIgnoreCase);
			}
			else
			{
				return String.Compare(this._strFrom, (String)obj, StringComparison.OrdinalIgnoreCase);
			}
		}
	}
}
