/*
 * Maps members of one type to their reflection info by name, then resolves a text expression
 * against an instance of that type. The map holds public instance fields, all declared properties
 * and, unless bPropertiesOnly is set, declared methods. Resolve asks the owning
 * ObjectAccessorCollection to split the expression into a command name and parameter text, looks
 * the name up, then reads the field or property or invokes the method. Name lookups are
 * case-sensitive because the dictionary uses the default string comparer.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace WelmeLio.Core.Scripting
{
	//----------------------------------------------------------
	//----------------------------------------------------------
	public class ObjectAccessor
	{
		//----------------------------------------------------------
		//----------------------------------------------------------
		readonly ObjectAccessorCollection _aocOwner;
		readonly Type _tSource;
		/// <summary>
		/// Fields are added first, then properties, then any methods whose name is not already
		/// taken.
		/// </summary>
		readonly Dictionary <String, MemberInfo> _dictKeyWords = new Dictionary <String, MemberInfo>();
		//----------------------------------------------------------
		//----------------------------------------------------------
		internal ObjectAccessor (ObjectAccessorCollection mAocOwner, Type tSource, Boolean bPropertiesOnly)
		{
			_tSource = tSource;
			_aocOwner = mAocOwner;
			//----------------------------
			// build the commands map
			//----------------------------
			FieldInfo[] fieldInfos = _tSource.GetFields (BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public);
			for (int intEach = 0; intEach < fieldInfos.Length; intEach++)
			{
				_dictKeyWords.Add (fieldInfos [intEach].Name, fieldInfos[intEach]);
			}
			// Properties and methods include non-public members, unlike fields. DeclaredOnly
			// leaves out inherited members, so names declared only on a base class are never
			// found.
			const BindingFlags bfFlags = (BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			PropertyInfo[] methodProperties = _tSource.GetProperties (bfFlags);
			for (int intEach = 0; intEach < methodProperties.Length; intEach++)
			{
				_dictKeyWords.Add (methodProperties [intEach].Name, methodProperties[intEach]);
			}
			// GetMethods also returns property accessors, so names such as get_X and set_X become
			// resolvable here.
			if (bPropertiesOnly == false)
			{
				// Aref: http://msdn2.microsoft.com/en-us/library/system.reflection.bindingflags.declaredonly.aspx
				MethodInfo[] methodInfos = _tSource.GetMethods (bfFlags);
				// Overloaded methods share one name; only the first one found is kept.
				for (int intEach = 0; intEach < methodInfos.Length; intEach++)
				{
					// With overloads, the one kept depends on the order GetMethods returns, and
					// reflection does not guarantee that order.
					if (!_dictKeyWords.ContainsKey (methodInfos [intEach].Name))
						_dictKeyWords.Add (methodInfos [intEach].Name, methodInfos[intEach]);
				}
			}
		}
		//----------------------------------------------------------
		//----------------------------------------------------------
		public Type Source
		{
			get
			{
				return (_tSource);
			}
		}
		//----------------------------------------------------------
		//----------------------------------------------------------
		public Object Resolve (Object objSource, String strExpression, Boolean bOrigionalUnresolved)
		{
			// The result starts as null, or as the expression itself when bOrigionalUnresolved is
			// true. That starting value is returned when parsing fails or the name is not in the
			// map.
			Object objDest = null;
			if (bOrigionalUnresolved)
				objDest = strExpression;
			String strCommand;
			String strParams;
			// When ParseCommand returns false, nothing is looked up or evaluated.
			if (_aocOwner.ParseCommand (strExpression, out strCommand, out strParams))
			{
				MemberInfo memberInfo;
				if (_dictKeyWords.TryGetValue (strCommand, out memberInfo))
				{
					FieldInfo fieldInfo = (memberInfo as FieldInfo);
					if (fieldInfo != null)
					{
						objDest = fieldInfo.GetValue (objSource);
					}
					PropertyInfo pInfo = (memberInfo as PropertyInfo);
					// objParams stays null for properties, so reading an indexed property throws.
					// The same null array is reused below for methods that take no parameters.
					Object[] objParams = null;
					if (pInfo != null)
					{
						objDest = pInfo.GetValue (objSource, objParams);
					}
					MethodInfo mInfo = (memberInfo as MethodInfo);
					if (mInfo != null)
					{
						ParameterInfo[] pArray = mInfo.GetParameters ();
						if (pArray.Length > 0)
						{
							String[] strArray = _aocOwner.ParseParameters (strParams);
							// Extra parameter strings beyond the method's count are ignored. Each
							// one used is converted by Convert.ChangeType, which throws when the
							// text does not parse as the parameter type, for example "abc" for an
							// int.
							if (strArray.Length >= pArray.Length)
							{
								objParams = new Object [pArray.Length];
								for (int intEach = 0; intEach < pArray.Length; intEach++)
								{
									objParams[intEach] = Convert.ChangeType (strArray [intEach], pArray [intEach].ParameterType);
								} // end for loop
							} // end if enough parameters
							else
							{
								// Too few parameter strings throws MissingFieldException naming
								// the command.
								throw new System.MissingFieldException("Unknown command '" + strCommand + "' needs more parameters.");
							}
						}
						// The method's return value becomes the result, and a void method gives
						// null.
						objDest = mInfo.Invoke (objSource, objParams);
					}
				}
			}
			return (objDest);
		}
	}
}
