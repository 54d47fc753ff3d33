using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Scripting
{
	//----------------------------------------------------------
	/// <summary>
	/// Caches one ObjectAccessor per type and splits token expressions of the form
	/// "Name" or "Name(param1, param2)" for them. Not thread-safe.
	/// </summary>
	//----------------------------------------------------------
	public class ObjectAccessorCollection
	{
		readonly Dictionary <Type, ObjectAccessor> _dictAccessors = new Dictionary <Type, ObjectAccessor>();
		//----------------------------------------------------------
		//----------------------------------------------------------
		public ObjectAccessor this [Type typeFind]
		{
			get
			{
				return (GetAccessor (typeFind, false));
			}
		}
		//----------------------------------------------------------
		/// <summary>
		/// Returns the accessor of the type, building it on first use; a type already built keeps
		/// the member set it was first built with.
		/// </summary>
		//----------------------------------------------------------
		public ObjectAccessor GetAccessor (Type typeFind, Boolean bPropertiesOnly)
		{
			ObjectAccessor accessor;
			if (_dictAccessors.TryGetValue (typeFind, out accessor) == false)
			{
				accessor = new ObjectAccessor (this, typeFind, bPropertiesOnly);
				_dictAccessors.Add (typeFind, accessor);
			}
			return (accessor);
		}
		//----------------------------------------------------------
		/// <summary>
		/// Splits "Name(params)" into the name and the text between the brackets; false when no
		/// name is given or the brackets are not closed.
		/// </summary>
		//----------------------------------------------------------
		internal Boolean ParseCommand (String strExpression, out String strCommand, out String strParams)
		{
			strCommand = String.Empty;
			strParams = String.Empty;
			if (strExpression == null)
				return (false);
			String strTrim = strExpression.Trim ();
			int intOpen = strTrim.IndexOf ('(');
			if (intOpen < 0)
			{
				strCommand = strTrim;
			}
			else
			{
				if (strTrim.EndsWith (")") == false)
					return (false);
				strCommand = strTrim.Substring (0, intOpen).Trim ();
				strParams = strTrim.Substring (intOpen + 1, strTrim.Length - intOpen - 2);
			}
			return (strCommand.Length > 0);
		}
		//----------------------------------------------------------
		/// <summary>
		/// Splits a comma separated parameter list, trimming each entry.
		/// </summary>
		//----------------------------------------------------------
		internal String[] ParseParameters (String strParams)
		{
			if (String.IsNullOrEmpty (strParams))
				return (new String[0]);
			String[] astrParams = strParams.Split (',');
			for (int intEach = 0; intEach < astrParams.Length; intEach++)
			{
				astrParams [intEach] = astrParams [intEach].Trim ();
			}
			return (astrParams);
		}
	}
}
