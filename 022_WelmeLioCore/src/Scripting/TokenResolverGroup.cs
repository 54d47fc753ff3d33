/*
 * Combines several token resolvers behind one ITokenResolver: a name goes to each registered
 * resolver in the order they were added, and the first non-null value is returned.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Interfaces;

namespace WelmeLio.Core.Scripting
{
    public class TokenResolverGroup : ITokenResolver
    {
        private readonly List<ITokenResolver> _lstResolverSources = new List<ITokenResolver>();

        public void Add(ITokenResolver tokenResolver)
        {
            // The Contains check stops the same resolver from being registered twice, so each
            // lookup queries it only once.
            if (!_lstResolverSources.Contains(tokenResolver))
            {
                _lstResolverSources.Add(tokenResolver);
            }
        }

        public void Remove(ITokenResolver tokenResolver)
        {
            _lstResolverSources.Remove(tokenResolver);
        }

        public void Clear()
        {
            _lstResolverSources.Clear();
        }

        public Object ResolveTokenValue(String strName)
        {
            foreach (ITokenResolver tokenResolver in _lstResolverSources)
            {
                object objReturn = tokenResolver.ResolveTokenValue(strName);
                if (objReturn != null)
                    return objReturn;
            }
            // Null when the group is empty or when no resolver returns a value for the name.
            return null;
        }
    }
}
