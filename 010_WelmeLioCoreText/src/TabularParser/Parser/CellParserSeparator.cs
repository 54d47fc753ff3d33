/*
 * Base for separator-delimited parsers; it keeps its own copy of the token set and chooses the
 * concrete parser from it.
 */
using WelmeLio.Core.Text.TabularParser.Parser.Resistant;

namespace WelmeLio.Core.Text.TabularParser.Parser
{
  public abstract class CellParserSeparator : CellParser
  {
    protected readonly TokenSet Tokens;

    //-----------------------------------------------------------------------------

    protected CellParserSeparator(TokenSet tokenSet)
    {
      Tokens = new TokenSet(tokenSet);
    }

    //-----------------------------------------------------------------------------

    public static CellParser CreateParser(TokenSet tokenSet)
    {
      // Without a field-open character the simple parser is used; otherwise a missing field-close
      // defaults to the open character. Both adjustments change the caller's TokenSet before the
      // constructor copies it.
      if (tokenSet.FieldOpen == '\0')
      {
        tokenSet.FieldClose = '\0';
        return new CellParserSeparatorSimple(tokenSet);
      }

      if (tokenSet.FieldClose == '\0')
      {
        tokenSet.FieldClose = tokenSet.FieldOpen;
      }
 
      return new CellParserSeparatorWrappedRes(tokenSet);
    }
  }
}
