using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Scripting.Interfaces;
/// <summary>
///  something attempts to resolve a token giving back an output
/// It would be entirely within the Tokeniser - to give custom defined tokens
/// </summary>
public interface ITokenResolver
{
    /// <summary>
    /// Resolve the token into an output value
    /// </summary>
    object ResolveTokenValue(string strName);

    /// <summary>
    /// List all tokens which we are able to handle
    /// </summary>
    IEnumerable<string> ListTokenNames(Predicate<string> predicateFilter);
}
