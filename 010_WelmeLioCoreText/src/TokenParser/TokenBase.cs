/*
 * Base of all tokens: an ID, an Enabled flag, and the abstract per-char matching that
 * TokenCollection drives. Tokens are equal when their IDs are equal, which is how the collection
 * rejects a second token with the same ID.
 */
using System;
using System.Text;
using System.Collections.Generic;

using WelmeLio.Core.Text.TokenParser.Interface;

namespace WelmeLio.Core.Text.TokenParser
{
  public abstract class TokenBase<TID> : IToken<TID>, IEquatable<TokenBase<TID>>
  {
    private TokenCollection<TID> _tokenCollection = null;
    private readonly TID _tID = default(TID);
    private bool _bEnabled = true;

    /// <summary>
    /// Number of chars that a match covers.
    /// </summary>
    public abstract int Length { get; }

    protected TokenBase(TID tID)
    {
      _tID = tID;
    }

    public TID ID 
    {
      get
      {
        return _tID;
      }
    }

    public bool Enabled
    {
      get
      {
        return _bEnabled;
      }

      set
      {
        _bEnabled = value;
      }
    }

    /// <summary>
    /// Compares IDs only, whatever the runtime types; List.Contains in TokenCollection.Add uses
    /// this overload.
    /// </summary>
    public bool Equals(TokenBase<TID> other)
    {
      if (other == null)
        return false;

      if (ReferenceEquals(this, other))
        return true;

      return EqualityComparer<TID>.Default.Equals(_tID, other._tID);
    }

    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;

      if (ReferenceEquals(this, obj))
        return true;

      // Unlike the typed overload, this overload and the == operators that route through it
      // require the same runtime type.
      if ( obj.GetType() != GetType() )
        return false;

      return Equals((TokenBase<TID>)obj);
    }

    public override int GetHashCode()
    {
      return EqualityComparer<TID>.Default.GetHashCode(_tID);
    }

    public static bool operator ==(TokenBase<TID> left, TokenBase<TID> right)
    {
      return object.Equals(left, right);
    }

    public static bool operator !=(TokenBase<TID> left, TokenBase<TID> right)
    {
      return !object.Equals(left, right);
    }

    public abstract bool ProcessChar(char cProcess);
    public abstract void PostMatch(StringBuilder buffer, StringBuilder token);
    public abstract void Reset();

    /// <summary>
    /// Set by TokenCollection.Add and cleared by Remove.
    /// </summary>
    internal void _SetOwner(TokenCollection<TID> tokenCollection)
    {
      _tokenCollection = tokenCollection;
    }
  }
}
