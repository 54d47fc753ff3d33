/*
 * Base for recognisers fed one character at a time. ProcessChar returns true when the token's
 * symbol ends at that character, PostMatch then moves the matched characters from the end of the
 * scan buffer into the token builder, and Reset drops any partial progress. Tokens are identified
 * by ID, which drives equality and so the duplicate check in TokenCollection.
 */
using WelmeLio.Core.Text.Parsing.TokenParser.Interface;
using System;
using System.Collections.Generic;
using System.Text;

namespace WelmeLio.Core.Text.Parsing.TokenParser
{
    public abstract class TokenBase<TID> : IToken<TID>, IEquatable<TokenBase<TID>>
    {
        #region Fields - private

        private readonly TID _tID;
        private TokenCollection<TID> _tokenCollection;
        /// <summary>
        /// New tokens start enabled; the collection skips disabled ones without feeding them
        /// characters.
        /// </summary>
        private bool _bEnabled = true;
        #endregion

        #region Methods - Public

        public TID ID { get { return _tID; } }

        public abstract int Length { get; }

        public bool Enabled { get { return _bEnabled; } set { _bEnabled = value; } }

        public abstract bool ProcessChar(char cProcess);

        public abstract void PostMatch(StringBuilder buffer, StringBuilder token);

        public abstract void Reset();

        #endregion

        #region Method override/Equality

        /// <summary>
        /// Compares IDs only, so two tokens of different classes with the same ID are equal here;
        /// List lookups in TokenCollection go through this overload.
        /// </summary>
        public bool Equals(TokenBase<TID> other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return EqualityComparer<TID>.Default.Equals(_tID, other._tID);
        }

        /// <summary>
        /// Unlike the typed overload, this one also requires the same runtime type; the == and !=
        /// operators reach it through object.Equals, which handles nulls first.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((TokenBase<TID>) obj);
        }

        public override int GetHashCode()
        {
            return EqualityComparer<TID>.Default.GetHashCode(_tID);
        }

        public static bool operator ==(TokenBase<TID> left, TokenBase<TID> right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(TokenBase<TID> left, TokenBase<TID> right)
        {
            return !Equals(left, right);
        }

        #endregion

        #region Methods - constructor/Dtor

        protected TokenBase(TID tID)
        {
            _tID = tID;
        }

        #endregion

        #region Methods - Internal

        internal void _SetOwner(TokenCollection<TID> tokenCollection)
        {
            _tokenCollection = tokenCollection;
        }

        #endregion
    }
}
