/*
 * Resolves one token or a whole expression to a string; both calls take strNullText.
 */
namespace WelmeLio.Core.Text.Scripting.Interfaces;

public interface ITokenProcessor
{
    string ResolveStringToken(string strToken, string strNullText);
    string ResolveStringTokens(string strExpression, string strNullText);
}
