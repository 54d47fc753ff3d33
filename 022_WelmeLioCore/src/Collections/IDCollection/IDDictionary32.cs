using System;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.Collections.IDCollection
{
  /// <summary>
  /// A dictionary keyed by 32-bit IDs. Get returns the default value for an absent key.
  /// </summary>
  [Serializable]
  public class IDDictionary32<TValue> : IEnumerable<KeyValuePair<uint, TValue>>
  {
    private readonly Dictionary<uint, TValue> _dictStore = new Dictionary<uint, TValue>();

    /// <summary>
    /// The number of populated elements in the collection.
    /// </summary>
    public int Count { get { return _dictStore.Count; } }

    public TValue this[uint key]
    {
      get { return Get(key); }
      set { Set(key, value); }
    }

    public IEnumerator<KeyValuePair<uint, TValue>> GetEnumerator()
    {
      return _dictStore.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return _dictStore.GetEnumerator();
    }

    /// <summary>
    /// Adds or replaces the value; true when the key was new.
    /// </summary>
    public bool Set(uint key, TValue objValue)
    {
      bool blnNew = !_dictStore.ContainsKey(key);
      _dictStore[key] = objValue;
      return blnNew;
    }

    public TValue Get(uint key)
    {
      TValue value;
      _dictStore.TryGetValue(key, out value);
      return value;
    }

    public bool TryGet(uint key, out TValue value)
    {
      return _dictStore.TryGetValue(key, out value);
    }

    public bool Contains(uint key)
    {
      return _dictStore.ContainsKey(key);
    }
  }
}
