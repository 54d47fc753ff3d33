using System.Collections.Generic;

namespace WelmeLio.Core.Encrypt.Hash.SimHash.Interfaces;

/// <summary>
/// Interface for Splitting a string into tokens
/// </summary>
public interface ITokeniser
{
    /// <summary>
    /// Split Strings into Tokens
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    IEnumerable<string> Tokenise(string input);
}
