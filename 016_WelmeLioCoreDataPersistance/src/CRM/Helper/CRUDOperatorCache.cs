using System;
using System.Collections.Generic;
using WelmeLio.Core.Data.CRM.Interface;

namespace WelmeLio.Core.Data.CRM.Helper
{
    /// <summary>
    /// Stores collection of CRUD operator instances against type.
    /// </summary>
    public class CRUDOperatorCache
    {
        /// <summary>
        /// Keyed by record type and connection factory type; values are CRUDOperator instances
        /// stored as Object because each entry has a different generic argument.
        /// </summary>
        private static readonly Dictionary<Tuple<Type, Type>, Object> s_dictOperators = new Dictionary<Tuple<Type, Type>, Object>();

        /// <summary>
        /// Retrieves CRUD operator for the type.
        /// </summary>
        /// <typeparam name="TItem">Type of item to retrieve the CRUD operator for.</typeparam>
        /// <param name="scopeConnection">Scope of user connection with database access.</param>
        /// <returns>CRUD operator instance.</returns>
        public static ICRUDOperator<TItem> Operator<TItem>(IScopeConnection scopeConnection)
        {
            Object obj;

            // Only the factory's runtime type is keyed, so later scopes with the same factory kind
            // reuse the operator built from the first scope passed in.
            Tuple<Type, Type> key = Tuple.Create(typeof(TItem), scopeConnection.Factory.GetType());

            // The dictionary is not thread-safe, so both lookup and insert happen under one lock
            // to avoid two threads adding the same key.
            lock (typeof(CRUDOperatorCache))
                if (!s_dictOperators.TryGetValue(key, out obj))
                    s_dictOperators.Add(
                        key,
                        obj = new CRUDOperator<TItem>(scopeConnection));

            return (ICRUDOperator<TItem>)obj;
        }
    }
}
