/*
 * Builds dotted property paths for a type by reflection. ScanProperties descends into properties
 * whose type code is Object and yields a path for every other public property type. A stack of the
 * types on the current path stops recursion into a type already being visited. Indexer properties
 * named Item add no segment and instead singularise the collection's path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelmeLio.Core.Text.Serialisation.Scripting.Helper
{
	public class ObjectPropertyHelper
	{
		/// <summary>
		/// The caller's stack is shared across the recursion; each call pushes its type and pops it
		/// after its properties are enumerated. The predicate filters leaf paths only, so
		/// object-typed properties are always descended.
		/// </summary>
		internal static IEnumerable<string> ScanProperties(string strPath, Type typeSource, Predicate<string> predicateFilter, Stack<Type> stkTree)
		{
			// track recursive typing.
			stkTree.Push(typeSource);
			
			var aProps                = typeSource.GetProperties();
			foreach(var objInfo in aProps)
			{
				var   typeInfo        = objInfo.PropertyType; 
				var	  strInfo         = strPath;

				if (objInfo.Name == "Item")
				{
					// For an indexer the element is named after the collection, e.g. path "Orders"
					// with Item gives "Order".
					strInfo           = SingularName(strInfo);
				}
				else
				{
					if (strInfo.Length > 0)
					{
						strInfo       += ".";
					}
					strInfo           += objInfo.Name;
				}
				
				// Properties whose type is not public are skipped.
				if ((typeInfo.IsPublic) || (typeInfo.IsNestedPublic))
				{
					if ((predicateFilter == null) || (Type.GetTypeCode(typeInfo) == TypeCode.Object) || predicateFilter(strInfo))
					{
						switch(Type.GetTypeCode(typeInfo))
						{
						case TypeCode.Empty:
						case TypeCode.DBNull:
							//ignore this type
							break;
						case TypeCode.Object:
							// Stops cycles, e.g. a Node type with a Parent property of type Node
							// is not entered again and yields nothing for Parent.
							if (_IsRecursive(stkTree, typeInfo))
							{
								break;
							}
							
							foreach (var one in ScanProperties(strInfo, typeInfo, predicateFilter, stkTree))
							{
								yield return one;
							}
							break;
						default:
							// Leaf types such as numbers, strings, dates and booleans yield the
							// full path.
							yield return strInfo;
							break;
						}				
					}
				}			
			}

			stkTree.Pop();
		}

		/// <summary>
		/// Drops one trailing s: "Items" gives "Item", while "Status", "Axis", "Class" and strings
		/// under two characters are returned unchanged.
		/// </summary>
		internal static string SingularName(string name)
		{
			// beware of words like...
			//   virus versus viruses
			//   termini versus terminuses
			//   subnexus versus subnexues
			//   corpus versus corpuses
			//   genius versus geniuses

			if (string.IsNullOrEmpty(name))
			{
				return name;
			}

			var intLength   = name.Length;
			if (intLength < 2)
			{
				return name;
			}
			if ((name.EndsWith("us", StringComparison.OrdinalIgnoreCase)) ||
			    (name.EndsWith("is", StringComparison.OrdinalIgnoreCase)))
			{
				return name;
			}
			
			var charLast    = name[intLength - 1];
			if ((charLast != 's') &&
				(charLast != 'S'))
			{
				return name;
			}
			
			var charSecond  = name[intLength - 2];
			if ((charSecond == 's') ||
				(charSecond == 'S'))
			{
				return name;
			}

			return name.Substring(0, intLength - 1);
		}

		private static bool _IsRecursive(IEnumerable<Type> stkTree, Type typeCheck)
		{
			// Compares exact types only, so a derived type of a visited type is still entered.
			return stkTree.Any(typeTree => (typeTree == typeCheck));
		}
	}
}
