using System;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.Collections.IDCollection
{
  /// <summary>
  /// A dictionary keyed by 64-bit IDs. Get returns the default value for an absent key.
  /// </summary>
  [Serializable]
  public class IDDictionary64<TValue> : IEnumerable<KeyValuePair<ulong, TValue>>
  {
    private readonly Dictionary<ulong, TValue> _dictStore = new Dictionary<ulong, TValue>();

    /// <summary>
    /// The number of populated elements in the collection.
    /// </summary>
    public int Count { get { return _dictStore.Count; } }

    public TValue this[ulong key]
    {
      get { return Get(key); }
      set { Set(key, value); }
    }

    public IEnumerator<KeyValuePair<ulong, TValue>> GetEnumerator()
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
    public bool Set(ulong key, TValue objValue)
    {
      bool blnNew = !_dictStore.ContainsKey(key);
      _dictStore[key] = objValue;
      return blnNew;
    }

    /// <summary>
    /// Adds or replaces the value, returning the value replaced; true when the key was new.
    /// </summary>
    public bool TrySet(ulong key, TValue objValue, out TValue oldValue)
    {
      bool blnNew = !_dictStore.TryGetValue(key, out oldValue);
      _dictStore[key] = objValue;
      return blnNew;
    }

    public TValue Get(ulong key)
    {
      TValue value;
      _dictStore.TryGetValue(key, out value);
      return value;
    }

    public bool TryGet(ulong key, out TValue value)
    {
      return _dictStore.TryGetValue(key, out value);
    }

    public bool Remove(ulong key)
    {
      return _dictStore.Remove(key);
    }

    public bool TryRemove(ulong key, out TValue oldValue)
    {
      if (_dictStore.TryGetValue(key, out oldValue))
        return _dictStore.Remove(key);
      return false;
    }

    public bool Contains(ulong key)
    {
      return _dictStore.ContainsKey(key);
    }

    public void Clear()
    {
      _dictStore.Clear();
    }
  }
}
