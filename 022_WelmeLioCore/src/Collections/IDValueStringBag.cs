/*
 * A string-valued bag keyed by a struct ID, layered on the base class's _Get and _Set storage. The
 * indexer turns a null or empty assignment into null, which is the same call Remove makes.
 * SetValue passes its string to _Set unchanged, so an empty string set there is stored as given.
 */
using System;

namespace WelmeLio.Core.Collections
{
	public class IDValueStringBag<TID> : IDValueBagBase<TID,String>
		where TID : struct, IConvertible
	{
		//---------------------------------------------------------
		//---------------------------------------------------------
		public string this[TID tID]
		{
			get
			{
				// Reads through the indexer always pass String.Empty as the default, while
				// GetValue lets the caller pick it.
				return (this._Get (tID, String.Empty));
			}
			set
			{
				this._Set (tID, (String.IsNullOrEmpty (value) ? null : value));
			}
		}
		//---------------------------------------------------------
		//---------------------------------------------------------
		public void SetValue (TID tID, String strValue)
		{
			this._Set (tID, strValue);
		}
		//---------------------------------------------------------
		//---------------------------------------------------------
		public string GetValue (TID tID, String strDefault)
		{
			return (this._Get (tID, strDefault));
		}
		//---------------------------------------------------------
		//---------------------------------------------------------
		public TConv GetValueAs<TConv>(TID tID, TConv tDefault)
		{
			return (_GetAs (tID, tDefault));
		}
		//---------------------------------------------------------
		//---------------------------------------------------------
		public void Remove (TID tID)
		{
			this._Set (tID, null);
		}
		//---------------------------------------------------------
		//---------------------------------------------------------
		public Boolean ValueEquals(TID tID, String strCompare)
		{
			// Compares case-insensitively with the invariant culture, reading the stored value
			// with String.Empty as the default.
			return ((String.Compare (this._Get (tID, String.Empty), strCompare, StringComparison.InvariantCultureIgnoreCase)) == 0);
		}
	}
}
