/*
 * Copies values between objects by matching member names through cached accessors, descending into
 * nested objects and rebuilding containers item by item. Each public entry point resolves
 * accessors for the source and the target, then hands off to the private recursive CopyProperties.
 * For each member, that method decides whether to assign the value directly, descend into it or
 * iterate over it. One lazily created ObjectAccessorCache is shared by every call.
 */
using System;
using WelmeLio.Core.Text.Serialisation.Accessor;
using WelmeLio.Core.Text.Serialisation.Accessor.Common;
using WelmeLio.Core.Text.Serialisation.Accessor.Interface;

namespace WelmeLio.Core.Text.Serialisation.Mapper
{
    public static class AutoMapper
    {
        /// <summary>
        /// Created on first access to AccessorCache and read only through that property.
        /// </summary>
        private static ObjectAccessorCache _accessorCache;
        
        public static ObjectAccessorCache AccessorCache
        {
            get
            {
                // Locking on the type object means the cache is created once, even when several
                // threads reach this point together.
                lock (typeof (AutoMapper))
                    return _accessorCache ?? (_accessorCache = new ObjectAccessorCache());
            }
        }

        public static object CloneObject(object objFrom)
        {
            var objAccessFrom = AccessorCache.GetAccessorFromObject(objFrom);
            // CreateInstance may return null; in that case no copying happens and null is
            // returned.
            var objTo = objAccessFrom.CreateInstance();

            if (objTo != null)
                objTo = CopyProperties(objAccessFrom, objFrom, objAccessFrom, objTo);

            return objTo;
        }

        public static T CloneObject<T>(object objFrom)
        {
            var objAccessFrom = AccessorCache.GetAccessorFromObject(objFrom);
            var objAccessTo = AccessorCache.GetAccessor(typeof (T));
            // Unlike the untyped overload, this one has no null check, so the created instance
            // goes straight into copying.
            T objTo = (T) objAccessTo.CreateInstance();

            return (T) CopyProperties(objAccessFrom, objFrom, objAccessTo, objTo);
        }

        public static void CopyProperties(object objFrom, object objTo)
        {
            var objAccessFrom = AccessorCache.GetAccessorFromObject(objFrom);
            var objAccessTo = AccessorCache.GetAccessorFromObject(objTo);

            CopyProperties(objAccessFrom, objFrom, objAccessTo, objTo);
        }

        private static object CopyProperties(IObjectAccessor objAccessFrom, object objFrom, IObjectAccessor objAccessTo, object objTo)
        {
            foreach (var accessFrom in objAccessFrom)
            {
                // Target members are looked up by the source member's name, and names missing on
                // the target are skipped.
                var accessTo = objAccessTo[accessFrom.Name];
                if (accessTo == null)
                    continue;

                if (accessTo.ReturnType.CanAssignFrom(accessFrom.ReturnType)) //  normal e.g. string, int, Guid, etc
                {
                    // A non-null result from SetValue replaces objTo, so a setter that yields a
                    // different target object carries it forward; a null result keeps the current
                    // target.
                    objTo = accessTo.SetValue(objTo, accessFrom.GetValue(objFrom)) ?? objTo;
                }
                else if (accessTo.ReturnType.CanCopyFrom(accessFrom.ReturnType)) // class
                {
                    var valueFrom = accessFrom.GetValue(objFrom);
                    if (valueFrom == null) continue;

                    // The nested target value is taken from the target object rather than built
                    // here, and its members are copied into it in place.
                    var valueTo = accessTo.EnterValue(objTo);

                    var subAccessFrom = AccessorCache.GetAccessorFromObject(valueFrom);
                    var subAccessTo = AccessorCache.GetAccessorFromObject(valueTo);

                    CopyProperties(subAccessFrom, valueFrom, subAccessTo, valueTo);
                }
                else if (accessTo.ReturnType.CanIterateFrom(accessFrom.ReturnType)) // list, dictionary, array, etc
                {
                    var valueFrom = accessFrom.GetValue(objFrom);
                    if (valueFrom == null) continue;

                    var valueTo = Helper.CreateContainer(objTo, accessTo);

                    var containerAccessFrom = AccessorCache.GetContainerAccessorFromObject(valueFrom);
                    var containerAccessTo = AccessorCache.GetContainerAccessorFromObject(valueTo);

                    var itemAccessFrom = AccessorCache.GetAccessor(containerAccessFrom.ItemType);
                    var itemAccessTo = AccessorCache.GetAccessor(containerAccessTo.ItemType);

                    foreach (var value in containerAccessFrom.FetchItems(valueFrom))
                    {
                        // Each source item is copied into a newly created instance of the target
                        // item type, not added by reference.
                        var newItem = itemAccessTo.CreateInstance();
                        CopyProperties(itemAccessFrom, value, itemAccessTo, newItem);
                        containerAccessTo.Add(valueTo, newItem);
                    }
                }
            }

            // The target is returned because SetValue may have replaced the one passed in.
            return objTo;
        }
    }
}
