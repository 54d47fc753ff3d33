/*
 * Caches one ObjectAccessor per Type, creating it on the first lookup so that later lookups for
 * the same Type reuse it.
 */
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Serialisation.Scripting
{
    public class ObjectAccessorCollection
    {
        internal ObjectAccessorCollection()
        {
        }

        /// <summary>
        /// Never returns null; an unseen Type gets a new accessor, which is stored before being
        /// returned.
        /// </summary>
        public ObjectAccessor this[Type typeFind]
        {
            get
            {
                ObjectAccessor accessor;
                if (_dictAccessors.TryGetValue(typeFind, out accessor) == false)
                {
                    accessor = new ObjectAccessor(typeFind);

                    _dictAccessors.Add(typeFind, accessor);
                }

                return accessor;
            }
        }

        private readonly Dictionary<Type, ObjectAccessor> _dictAccessors = new Dictionary<Type, ObjectAccessor>();
    }
}
