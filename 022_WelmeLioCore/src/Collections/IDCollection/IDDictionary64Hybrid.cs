using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace WelmeLio.Core.Collections.IDCollection
{
  /// <summary>
  /// A dictionary structure utilizing sixty-four bit IDs/hashes as the key of an interchained dictionary of dictionaries.
  /// </summary>
  public class IDDictionary64Hybrid<TValue> : IEnumerable<KeyValuePair<ulong, TValue>>
  {
    private int _intCount = 0;
    // This dictionary.
    private readonly Dictionary<uint, IDDictionary64<TValue>> _dictHybrid
      = new Dictionary<uint, IDDictionary64<TValue>>();

    private const uint ROOTSIZE = uint.MaxValue >> 24;

    public IDDictionary64Hybrid()
    {

    }

    /// <summary>
    /// The number of populated elements in the collection.
    /// </summary>
    public int Count { get { return _intCount; } }

    public TValue this[ulong ulngKey]
    {
      get { return Get(ulngKey); }
      set { Set(ulngKey, value); }
    }

    /// <summary>
    /// Easy-to-use enumerator for the class.
    /// </summary>
    public IEnumerator<KeyValuePair<ulong, TValue>> GetEnumerator()
    {
      return new Enumerator(this);
    }

    /// <summary>
    /// Easy-to-use enumerator for the class.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
      return (new Enumerator(this));
    }

    /// <summary>
    /// Will add the specified value to the interchained dictionary using the specified 64-bit key.
    /// </summary>
    public bool Set(ulong ulngKey, TValue objValue)
    {
      // The count grows only when the inner store reports the key as new. Replacing an existing
      // value leaves Count unchanged.
      var blnNew = ResolveContainer(ulngKey, true).Set(ulngKey, objValue);
      if (blnNew)
      {
        _intCount = _intCount + 1;
        return true;
      }

      return false;
    }

    /// <summary>
    /// Will add the new value to the dictionary using the specified 64-bit key, or replace
    /// the current value with the specified 64-bit key with the new value.
    /// </summary>
    public bool TrySet(ulong ulngKey, TValue objValue, out TValue oldValue)
    {
      var blnNew = ResolveContainer(ulngKey, true).TrySet(ulngKey, objValue, out oldValue);
      if (blnNew)
      {
        _intCount = _intCount + 1;
        return true;
      }

      return false;
    }

    /// <summary>
    /// Will return the value with the specified 64-bit key from the dictionary.
    /// </summary>
    public TValue Get(ulong ulngKey)
    {
      return ResolveContainer(ulngKey).Get(ulngKey);
    }

    /// <summary>
    /// Tries to return the value with the specified 64-bit key from the dictionary.
    /// </summary>
    public bool TryGet(ulong ulngKey, out TValue value)
    {
      return ResolveContainer(ulngKey).TryGet(ulngKey, out value);
    }

    /// <summary>
    /// Removes the value at the specified 64-bit key from the dictionary.
    /// </summary>
    public bool Remove(ulong ulngKey)
    {
      // Count falls only on an actual removal, so removing an absent key keeps Count accurate.
      var blnRemoved = ResolveContainer(ulngKey).Remove(ulngKey);
      if (blnRemoved)
      {
        _intCount = _intCount - 1;
        return true;
      }

      return false;
    }

    /// <summary>
    /// Removes the value at the specified 64-bit key from the dictionary, and returns
    /// the value removed.
    /// </summary>
    public bool TryRemove(ulong ulngKey, out TValue oldValue)
    {
      var blnRemoved = ResolveContainer(ulngKey).TryRemove(ulngKey, out oldValue);
      if (blnRemoved)
      {
        _intCount = _intCount - 1;
        return true;
      }

      return false;
    }

    /// <summary>
    /// Returns whether or not the specified 64-bit key is in the dictionary.
    /// </summary>
    public bool Contains(ulong ulngKey)
    {
      return ResolveContainer(ulngKey).Contains(ulngKey);
    }

    /// <summary>
    /// Clears the entire dictionary and all dictionaries chained to it.
    /// </summary>
    public void Clear()
    {
      // This drops every inner store at once. Count is reset to match, since no per-key removals
      // run.
      _dictHybrid.Clear();
      _intCount = 0;
    }

    // Collects the interchained dictionary.
    private IDDictionary64<TValue> ResolveContainer(ulong ulngKey, bool blnCreate = false)
    {
      IDDictionary64<TValue> dictNext;
      // ROOTSIZE is 255, so keys spread over at most 255 inner stores, numbered 0 to 254. For
      // example, key 300 goes to store 300 % 255 = 45, and key 555 also goes to 45.
      var uintKey = (uint)(ulngKey % ROOTSIZE);
      var blnGetNext = _dictHybrid.TryGetValue(uintKey, out dictNext);
      // Every call resolves through here, including Get, TryGet, Contains and Remove. Only Set
      // and TrySet keep the store made for an empty slot; a lookup gets a passing empty one, so
      // the outer Dictionary, and any walk in progress over it, is left as it was.
      if (!blnGetNext)
      {
        dictNext = new IDDictionary64<TValue>();
        if (blnCreate)
          _dictHybrid.Add(uintKey, dictNext);
      }

      return dictNext;
    }

    /// <summary>
    /// The walk visits inner stores in the outer Dictionary's order, and keys within each store in
    /// that store's order. No overall key order is kept.
    /// </summary>
    [Serializable]
    public class Enumerator : IEnumerator<KeyValuePair<ulong, TValue>>
    {
      private IDDictionary64Hybrid<TValue> _idDictionary;
      private IEnumerator<KeyValuePair<uint, IDDictionary64<TValue>>> _enumParent =
        null;
      private IEnumerator<KeyValuePair<ulong, TValue>> _enumContainer =
        null;
      private IDDictionary64<TValue> _dictContainer;

      // Do not rename (binary serialization)
      private ulong _keyValue = 0;
      // Do not rename (binary serialization)
      private TValue _valueCurrent = default(TValue);

      internal Enumerator(IDDictionary64Hybrid<TValue> dictionary)
      {
        _idDictionary = dictionary;
      }

      public void Dispose()
      {
        _idDictionary = null;
        _enumParent = null;
        _enumContainer = null;
      }

      public bool MoveNext()
      {
        // The outer enumerator is taken on the first MoveNext, not at construction, so Reset can
        // start the walk over by nulling it.
        if (_enumParent == null)
        {
          _enumParent = _idDictionary._dictHybrid.GetEnumerator();
        }

        // The loop skips empty inner stores, such as those emptied by removals, until an entry is
        // found or the outer stores run out.
        while (true)
        {
          if (_enumContainer == null)
          {
            var blnMoveNext = _enumParent.MoveNext();
            if (blnMoveNext)
            {
              var keyValuePairParent = _enumParent.Current;
              _dictContainer = keyValuePairParent.Value;
              _enumContainer = _dictContainer.GetEnumerator();
            }
            else
            {
              return false;
            }
          }

          var blnInnerMoveNext = _enumContainer.MoveNext();
          if(blnInnerMoveNext)
          {
            var keyValuePairInner = _enumContainer.Current;
            _keyValue = keyValuePairInner.Key;
            _valueCurrent = keyValuePairInner.Value;
            return true;
          } else
          {
            // Nulling here makes the next pass advance to the following inner store.
            _enumContainer = null;
          }
        }
      }

      public KeyValuePair<ulong, TValue> Current
      {
        get
        {
          // Before the first MoveNext, or after Reset, this yields key 0 with the default value.
          return new KeyValuePair<ulong, TValue>(_keyValue, _valueCurrent);
        }
      }

      object IEnumerator.Current
      {
        get
        {
          return Current;
        }
      }

      void IEnumerator.Reset()
      {
        Reset();
      }

      private void Reset()
      {
        // The next MoveNext starts again from the first inner store.
        _enumParent = null;
        _enumContainer = null;
        _dictContainer = null;

        _keyValue = 0;
        _valueCurrent = default(TValue);
      }
    }
  }
}
