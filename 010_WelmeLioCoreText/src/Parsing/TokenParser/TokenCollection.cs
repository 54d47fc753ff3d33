/*
 * Ordered set of tokens that dispatches characters for the scanner. Each character goes to the
 * enabled tokens in insertion order, and the first one that reports a match wins, so tokens after
 * it do not see that character. The Enable methods switch groups of tokens by ID between scans or
 * between matches, and ResetAll clears partial progress.
 */
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Parsing.TokenParser
{
    public class TokenCollection<TID>
    {
        #region Fields - private

        private readonly List<TokenBase<TID>> _listTokens = new List<TokenBase<TID>>();

        #endregion

        #region Properties

        public int Count { get { return _listTokens.Count; } }

        #endregion

        #region Methods

        /// <summary>
        /// Duplicates are detected through TokenBase equality, that is by ID, and raise
        /// IndexOutOfRangeException; an accepted token records this collection as its owner.
        /// </summary>
        public void Add(TokenBase<TID> token)
        {
            if (!_listTokens.Contains(token))
            {
                token._SetOwner(this);
                _listTokens.Add(token);
            }
            else
            {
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
            return -1 != _listTokens.FindIndex(token => object.Equals(token.ID, tId));
        }

        public void ResetAll()
        {
            for (int i = 0; i < _listTokens.Count; i++)
            {
                _listTokens[i].Reset();
            }
        }

        public void Enable(bool bEnable, params TID[] aTokens)
        {
            var setTokens = new HashSet<TID>(aTokens);
            for (int i = 0; i < _listTokens.Count; i++)
            {
                TokenBase<TID> tokenBase = _listTokens[i];
                if (setTokens.Contains(tokenBase.ID))
                {
                    tokenBase.Enabled = bEnable;
                }
            }
        }

        /// <summary>
        /// Listed IDs get bEnable and every other token the opposite, e.g. EnableOnly(false, A)
        /// disables A and enables all the rest.
        /// </summary>
        public void EnableOnly(bool bEnable, params TID[] aTokens)
        {
            var setTokens = new HashSet<TID>(aTokens);
            for (int i = 0; i < _listTokens.Count; i++)
            {
                TokenBase<TID> tokenBase = _listTokens[i];
                if (setTokens.Contains(tokenBase.ID))
                {
                    tokenBase.Enabled = bEnable;
                }
                else
                {
                    tokenBase.Enabled = !bEnable;
                }
            }
        }

        public void EnableAll(bool bEnable)
        {
            for (int i = 0; i < _listTokens.Count; i++)
            {
                _listTokens[i].Enabled = bEnable;
            }
        }

        #endregion

        #region Methods - Internal

        /// <summary>
        /// Returns null when no enabled token accepts the character, which MatchProcessor takes as
        /// a signal to keep buffering.
        /// </summary>
        internal TokenBase<TID> _ProcessChar(char cProcess)
        {
            for (int i = 0; i < _listTokens.Count; i++)
            {
                var token = _listTokens[i];
                if (token.Enabled && token.ProcessChar(cProcess))
                {
                    return token;
                }
            }
            return null;
        }
        #endregion
    }
}
