/*
 * An ordered set of tokens, unique by ID, that offers each input char to its enabled tokens. The
 * order of Add sets priority, because the first token that completes on a char wins. The Enable
 * methods switch groups of tokens by ID between reads, which is how a caller changes what is
 * matched mid-stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WelmeLio.Core.Text.TokenParser.Interface;

namespace WelmeLio.Core.Text.TokenParser
{
  public class TokenCollection<TID>
  {
    private readonly List<TokenBase<TID>> _listTokens = new List<TokenBase<TID>>();

    public int Count
    {
      get
      {
        return _listTokens.Count;
      }
    }

    public void Add(TokenBase<TID> token)
    {
      if (!_listTokens.Contains(token))
      {
        token._SetOwner(this);
        _listTokens.Add(token);
      }
      else
      {
        // Thrown for any token whose ID equals that of a token already held, even if the two are
        // of different types.
        throw new IndexOutOfRangeException("Token collection already contains a token with ID " + token.ID);
      }
    }

    public void Remove(TokenBase<TID> token)
    {
      if (_listTokens.Remove(token))
      {
        token._SetOwner(null);
      }
    }

    public bool Contains(TID tId)
    {
      return _listTokens.FindIndex((token) => {return object.Equals(token.ID, tId);}) != -1;
    }

    public void ResetAll()
    {
      for (int nIter = 0; nIter < _listTokens.Count; nIter++)
      {
        _listTokens[nIter].Reset();
      }
    }

    public void Enable(bool bEnable, params TID[] aTokens)
    {
      HashSet<TID> tokenSet = new HashSet<TID>(aTokens);
      
      for (int nIter = 0; nIter < _listTokens.Count; nIter++)
      {
        TokenBase<TID> tokenCurrent = _listTokens[nIter];
        if (tokenSet.Contains(tokenCurrent.ID))
        {
          tokenCurrent.Enabled = bEnable;
        }
      }
    }

    /// <summary>
    /// The listed IDs get bEnable and all others get the opposite: EnableOnly(true, A, B) leaves
    /// only A and B on, while EnableOnly(false, W) turns on everything except W.
    /// </summary>
    public void EnableOnly(bool bEnable, params TID[] aTokens)
    {
      HashSet<TID> tokenSet = new HashSet<TID>(aTokens);

      for (int nIter = 0; nIter < _listTokens.Count; nIter++)
      {
        TokenBase<TID> tokenCurrent = _listTokens[nIter];
        if (tokenSet.Contains(tokenCurrent.ID))
        {
          tokenCurrent.Enabled = bEnable;
        }
        else
        {
          tokenCurrent.Enabled = !bEnable;
        }
      }
    }

    public void EnableAll(bool bEnable)
    {
      for (int nIter = 0; nIter < _listTokens.Count; nIter++)
      {
         _listTokens[nIter].Enabled = bEnable;
      }
    }

    internal TokenBase<TID> _ProcessChar(char cProcess)
    {
      for (int nIter = 0; nIter < _listTokens.Count; nIter++)
      {
        TokenBase<TID> tokenProcess = _listTokens[nIter];
        
        // Tokens after the winner, and disabled tokens, do not see this char, so their
        // partial-match state is not advanced by it.
        if (tokenProcess.Enabled &&
            tokenProcess.ProcessChar(cProcess))
          return tokenProcess;
      }

      return null;
    }
  }
}
