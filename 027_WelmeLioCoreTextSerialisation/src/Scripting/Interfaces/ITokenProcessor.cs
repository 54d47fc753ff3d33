namespace WelmeLio.Core.Text.Serialisation.Scripting.Interfaces
{
    /// <summary>
    /// Swaps tokens in text for their values, writing strNullText in place of null values.
    /// </summary>
    public interface ITokenProcessor
    {
        /// <summary>
        /// Resolves one token name to its text, or strNullText when the value is null.
        /// </summary>
        string ResolveStringToken(string strToken, string strNullText);
        /// <summary>
        /// Parse a string searching for tokens. If the token
        /// is registered, substitute the token
        /// </summary>
        /// <param name="strExpression">The string to parse for tokens</param>
        /// <param name="strNullText">Value to pass for null tokens</param>
        /// <returns> New string with any registered tokens substituted</returns>
        string ResolveStringTokens(string strExpression, string strNullText);
    }
}
