/*
 * Feeds characters one at a time to its own token collection and reports, through the out value,
 * any token returned for that character.
 */
namespace WelmeLio.Core.Text.TokenParser
{
  public class MatchProcessorStream<TID> {

    public TokenCollection<TID> Tokens
    {
      get { return _tokenCollection; }
    }

    public bool ProcessChar(char cProcess, out TokenBase<TID> tokenBase) {
      tokenBase = _tokenCollection._ProcessChar(cProcess);
      return tokenBase != null;
    }

    private readonly TokenCollection<TID> _tokenCollection = new TokenCollection<TID>();
  }
}
