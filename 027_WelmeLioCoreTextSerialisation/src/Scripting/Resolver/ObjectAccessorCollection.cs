/*
 * Caches one ObjectAccessor per Type, creating it the first time that type is asked for, so
 * reflection on a type is set up once per collection.
 */
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Serialisation.Scripting.Resolver
{
    public class ObjectAccessorCollection
    {
        // Variables
        private readonly Dictionary<Type, ObjectAccessor> _dictAccessors = new Dictionary<Type, ObjectAccessor>();
        // Constructors
        internal ObjectAccessorCollection()
        {
        }
        // Properties
        public ObjectAccessor this[Type typeFind]
        {
            get
            {
                ObjectAccessor accessor;
                // A missing type is added instead of failing, so the indexer never returns null; a
                // null type makes the Dictionary lookup throw.
                if (!_dictAccessors.TryGetValue(typeFind, out accessor))
                {
                    accessor = new ObjectAccessor(typeFind);
                    _dictAccessors.Add(typeFind, accessor);
                }
                return accessor;
            }
        }
    }
}
