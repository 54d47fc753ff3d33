/*
 * Copies values from one object to another by pairing members that have the same name, with
 * accessors for each type looked up in a shared ObjectAccessorCache. The clone methods build the
 * destination through an accessor, while the public CopyProperties fills an object that already
 * exists. Each of them hands the work to the private recursive CopyProperties, which recurses
 * again for nested objects and for non-primitive collection items.
 */
using WelmeLio.Core.Text.Serialisation.Accessor;
using WelmeLio.Core.Text.Serialisation.Accessor.Common;
using WelmeLio.Core.Text.Serialisation.Accessor.Interface;

namespace WelmeLio.Core.Text.Serialisation.Macro
{
	public static class AutoMapper
	{
		private static ObjectAccessorCache _accessorCache;
		/// <summary>
		/// Built on first read inside a lock on the AutoMapper type, so callers arriving at the
		/// same time share a single cache.
		/// </summary>
		public static ObjectAccessorCache AccessorCache
		{
			get
			{
				lock (typeof(AutoMapper))
				{
					return _accessorCache ?? (_accessorCache = new ObjectAccessorCache());
				}
			}
		}

		/// <summary>
		/// Uses the source's accessor for both sides, so the clone has the source's runtime type.
		/// If CreateInstance returns null, this returns null and copies nothing.
		/// </summary>
		public static object CloneObject(object objFrom)
		{
			IObjectAccessor objAccessFrom = AccessorCache.GetAccessorFromObject(objFrom);
			object objTo = objAccessFrom.CreateInstance();
			if (objTo != null) objTo = CopyProperties(objAccessFrom, objFrom, objAccessFrom, objTo);
			return objTo;
		}

		/// <summary>
		/// The target comes from the accessor for T, so source and target types may differ. Only
		/// members whose names match are copied.
		/// </summary>
		public static T CloneObject<T>(object objFrom)
		{
			T objTo;
			IObjectAccessor objAccessFrom = AccessorCache.GetAccessorFromObject(objFrom);
			IObjectAccessor objAccessTo = AccessorCache.GetAccessor(typeof(T));
			object objBoxed = objAccessTo.CreateInstance();
			objTo = (T) CopyProperties(objAccessFrom, objFrom, objAccessTo, objBoxed);
			return objTo;
		}

		public static void CopyProperties(object objFrom, object objTo)
		{
			IObjectAccessor objAccessFrom = AccessorCache.GetAccessorFromObject(objFrom);
			IObjectAccessor objAccessTo = AccessorCache.GetAccessorFromObject(objTo);
			CopyProperties(objAccessFrom, objFrom, objAccessTo, objTo);
		}

		private static object CopyProperties(IObjectAccessor objAccessFrom, object objFrom, IObjectAccessor objAccessTo, object objTo)
		{
			IValueAccessor acceTo;
			foreach (IValueAccessor acceFrom in objAccessFrom)
			{
				// Find To accessor
				acceTo = objAccessTo[acceFrom.Name];

				// Does accessor exist
				if (acceTo != null)
				{
					// Three cases are tried in order: direct assignment, a member copy into a
					// nested value, then a rebuild of a collection. A member matching none of them
					// is skipped.
					if (acceTo.ReturnType.CanAssignFrom(acceFrom.ReturnType))
					{
						// A non-null result from SetValue replaces objTo for the members that
						// follow, while null keeps the current object.
						objTo = acceTo.SetValue(objTo, acceFrom.GetValue(objFrom)) ?? objTo;
					}
					else if (acceTo.ReturnType.CanCopyFrom(acceFrom.ReturnType))
					{
						object objSourceValue = acceFrom.GetValue(objFrom);
						// A null source leaves the destination's nested value as it is.
						if (objSourceValue != null)
						{
							object objDestValue = acceTo.EnterValue(objTo);
							IObjectAccessor objSourceAccessor = AccessorCache.GetAccessorFromObject(objSourceValue);
							IObjectAccessor objDestAccessor = AccessorCache.GetAccessorFromObject(objDestValue);
							CopyProperties(objSourceAccessor, objSourceValue, objDestAccessor, objDestValue);
						}
					}
					else if (acceTo.ReturnType.CanIterateFrom(acceFrom.ReturnType))
					{
						object objSourceValue = acceFrom.GetValue(objFrom);
						if (objSourceValue != null)
						{
							// Each non-primitive collection item gets a fresh instance of the
							// destination item type and its properties are copied across, so the two
							// collections share no item objects.
							object objDestValue = AcessorHelper.CreateContainer(objTo, acceTo);
							IContainerAccessor conSourceAccessor = AccessorCache.GetContainerAccessorFromObject(objSourceValue);
							IContainerAccessor conDestAccessor = AccessorCache.GetContainerAccessorFromObject(objDestValue);
							// Item accessors come from each container's declared item type, not
							// from the runtime type of each item.
							IObjectAccessor objSourceAccessor = AccessorCache.GetAccessor(conSourceAccessor.ItemType);
							IObjectAccessor objDestAccessor = AccessorCache.GetAccessor(conDestAccessor.ItemType);
							foreach (object objItem in conSourceAccessor.FetchItems(objSourceValue))
							{
								object objItemData = objItem;
								if (!(objItem is string || (objItem != null && objItem.GetType().IsPrimitive)))
								{
									objItemData = objDestAccessor.CreateInstance();
									CopyProperties(objSourceAccessor, objItem, objDestAccessor, objItemData);
								}
								conDestAccessor.Add(objDestValue, objItemData);
							}
						}
					}
				}
			}

			return objTo;
		}
	}
}
