/*
 * Typed wrappers over System.Enum for an enum T. Parse casts the result of System.Enum.Parse to T,
 * and GetValues copies the boxed values of System.Enum.GetValues into a List<T>.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.Common
{
	//---------------------------------------------------------
	//---------------------------------------------------------
	public static class Enum<T>
	{
		//---------------------------------------------------------
		//---------------------------------------------------------
		public static T Parse (String value)
		{
			// Matching is case-sensitive. It throws if value is null, if it names no member, or if
			// T is not an enum type.
			return ((T)System.Enum.Parse (typeof (T), value));
		}
		//---------------------------------------------------------
		//---------------------------------------------------------
		public static IList<T> GetValues()
		{
			IList<T> values = new List<T>();
			foreach (object o in System.Enum.GetValues (typeof (T)))
			{
				values.Add((T) o);
			}
			return (values);
		}
	}
}
