/*
 * Looks up a token's value by name, and lists the token names that pass a given predicate filter.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Text.Serialisation.Scripting.Resolver;

namespace WelmeLio.Core.Text.Serialisation.Scripting.Interfaces
{
    public interface ITokenResolver
    {
        Object ResolveTokenValue(String strName);
        IEnumerable<String> ListTokenNames(Predicate<String> predicateFilter);
    }
}
