/*
 * Copies member values between objects by matching member names, using accessors from one lazily
 * created, shared ObjectAccessorCache. For each source member with a same-named target member, the
 * private CopyProperties picks one of three ways. It assigns directly when the target type accepts
 * the source type. It copies recursively into a nested target object. Or it builds a new
 * collection and copies the items into it. Members with no match, or whose types pass none of the
 * three tests, are skipped. The public methods only choose the accessors and the target instance,
 * then hand off to it.
 */
using System.Xml.Serialization;
using WelmeLio.Core.Text.SerialObject.Accessor;
using WelmeLio.Core.Text.SerialObject.Accessor.Common;
using WelmeLio.Core.Text.SerialObject.Accessor.Interface;

namespace WelmeLio.Core.Text.SerialObject.Macro
{
	public static class AutoMapper
	{
		private static ObjectAccessorCache _accessorCache;

		public static ObjectAccessorCache AccessorCache
		{
			get
			{
				// The lock makes concurrent first calls agree on a single cache instance.
				lock (typeof(AutoMapper))
				{
					return _accessorCache ??
						   (_accessorCache = new ObjectAccessorCache());
				}
			}
		}

		/// <summary>
		/// Source and clone share one accessor, so the clone has the source's runtime type. A null
		/// from CreateInstance is returned without any copying.
		/// </summary>
		public static object CloneObject(object objFrom)
		{
			//Get the Accessor
			IObjectAccessor objAccess = AccessorCache.GetAccessorFromObject(objFrom);
			//Create the Instance
			object objTo = objAccess.CreateInstance();
			//Copy to it
			if (objTo != null)
			{
				objTo = CopyProperties(objAccess, objFrom, objAccess, objTo);
			}
			return objTo;
		}

		/// <summary>
		/// The target accessor comes from T rather than from the source, so source and result types
		/// may differ and only members with matching names are carried over.
		/// </summary>
		public static T CloneObject<T>(object objFrom)
		{
			//Get the Accessor
			IObjectAccessor objAccessFrom = AccessorCache.GetAccessorFromObject(objFrom);
			T objRet;
			IObjectAccessor objAccessTo = AccessorCache.GetAccessor(typeof(T));
			//Create the Instance
			object objNew = objAccessTo.CreateInstance();
			//Copy to it
			objRet = (T)CopyProperties(objAccessFrom, objFrom, objAccessTo, objNew);
			return objRet;
		}

		public static void CopyProperties(object objFrom, object objTo)
		{
			//Get the Accessor
			IObjectAccessor objAccessFrom = AccessorCache.GetAccessorFromObject(objFrom);
			// Both accessors follow the runtime types, so the two objects need not share a type.
			IObjectAccessor objAccessTo = AccessorCache.GetAccessorFromObject(objTo);
			//Copy both
			CopyProperties(objAccessFrom, objFrom, objAccessTo, objTo);
		}

		private static object CopyProperties(IObjectAccessor objAccessFrom, object objFrom, IObjectAccessor objAccessTo, object objTo)
		{
			IValueAccessor objValAccessTo;
			// Only source members drive the loop, so target members with no same-named source
			// member keep their values.
			foreach (var objValAccessFrom in objAccessFrom)
			{
				objValAccessTo = objAccessTo[objValAccessFrom.Name];
				if (objValAccessTo != null)
				{
					if (objValAccessTo.ReturnType.CanAssignFrom(objValAccessFrom.ReturnType))
					{
						// A non-null result of SetValue takes the place of the target, so the
						// caller gets back that instance.
						objTo = (objValAccessTo.SetValue(objTo, objValAccessFrom.GetValue(objFrom)) ?? objTo);
					}
					else if (objValAccessTo.ReturnType.CanCopyFrom(objValAccessFrom.ReturnType))
					{
						var objT = objValAccessFrom.GetValue(objFrom);
						if (objT != null)
						{
							// The recursive copy writes into whatever EnterValue returns from the
							// target, and its return value is not stored back on objTo.
							var objU = objValAccessTo.EnterValue(objTo);
							var objFromAccess = AccessorCache.GetAccessorFromObject(objT);
							var objToAccess = AccessorCache.GetAccessorFromObject(objU);
							CopyProperties(objFromAccess, objT, objToAccess, objU);
						}
					}
					else if (objValAccessTo.ReturnType.CanIterateFrom(objValAccessFrom.ReturnType))
					{
						var objT = objValAccessFrom.GetValue(objFrom);
						if (objT != null)
						{
							// Collections get a new container, and each non-primitive item is created
							// fresh and copied, not shared with the source.
							var objU = AcessorHelper.CreateContainer(objTo, objValAccessTo);
							object objItem;
							var objFromContAccess = AccessorCache.GetContainerAccessorFromObject(objT);
							var objToContAccess = AccessorCache.GetContainerAccessorFromObject(objU);
							// Item accessors come from the declared item types of the two
							// containers, not from each item's runtime type.
							var objFromItemAccess = AccessorCache.GetAccessor(objFromContAccess.ItemType);
							var objToItemAccess = AccessorCache.GetAccessor(objToContAccess.ItemType);
							foreach (var objTmpFrom in objFromContAccess.FetchItems(objT))
							{
								if (objTmpFrom is string || (objTmpFrom != null && objTmpFrom.GetType().IsPrimitive))
								{
									objItem = objTmpFrom;
								}
								else
								{
									objItem = objToItemAccess.CreateInstance();
									CopyProperties(objFromItemAccess, objTmpFrom, objToItemAccess, objItem);
								}
								objToContAccess.Add(objU, objItem);
							}
						}
					}
				}
			}

			return objTo;
		}
	}
}
