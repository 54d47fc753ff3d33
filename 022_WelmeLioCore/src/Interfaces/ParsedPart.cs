/*
 * Holds one parsed piece of input, either plain text or a token, with its content.
 */
namespace WelmeLio.Core.Interfaces
{
public class ParsedPart
{
    public enum Type
    {
        Text,
        Token,
    }

    public Type PartType;
    public string Content;
}
}
