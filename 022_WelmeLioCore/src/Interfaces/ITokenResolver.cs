namespace WelmeLio.Core.Interfaces
{
/// <summary>
/// Gives the value for a token name; null means the name is not known.
/// </summary>
public interface ITokenResolver
{
    object ResolveTokenValue(string strName);
}
}
