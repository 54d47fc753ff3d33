using System;
using System.Collections.Generic;
using WelmeLio.Core.Text.Format.HTML.Document.Interface;

namespace WelmeLio.Core.Text.Format.HTML.Meta.Attatched
{
  /// <summary>
  /// Maps fact names, case-insensitively, to typed facts that all belong to one FactStore.
  /// </summary>
  public class FactCollection
  {
    private readonly FactStore _factStore;
    private readonly Dictionary<string, IFact> _dictFacts = new Dictionary<string, IFact>(StringComparer.InvariantCultureIgnoreCase);
    /// <summary>
    /// Static, so fact IDs are unique across every collection in the process and two stores never
    /// hand out the same ID.
    /// </summary>
    private static uint s_uintIDNext;

    internal FactCollection(FactStore factStore)
    {
      _factStore = factStore;
    }

    public FactStore FactStore
    {
      get { return _factStore; }
    }

    // Register and return an Fact.
    public Fact<T> Register<T>(string strName)
    {
      IFact fact;
      // Registering an existing name returns the first fact; a different T then makes the cast
      // below throw InvalidCastException.
      if (!_dictFacts.TryGetValue(strName, out fact))
      {
        fact = new Fact<T>(_factStore, s_uintIDNext++, strName);
        _dictFacts.Add(strName, fact);
      }
      return (Fact<T>)fact;
    }

    // Register and return an Fact with default value.
    public Fact<T> Register<T>(string strName, T tDefault)
    {
      IFact fact;
      if (!_dictFacts.TryGetValue(strName, out fact))
      {
        // The default is fixed at first registration; later calls with another default do not
        // change it.
        fact = new Fact<T>(_factStore, s_uintIDNext++, strName, tDefault);
        _dictFacts.Add(strName, fact);
      }
      return (Fact<T>)fact;
    }

    // Unregister the Fact.
    public void UnRegister(string strName)
    {
      IFact fact;
      if (_dictFacts.TryGetValue(strName, out fact))
      {
        // Stored values are dropped before the name goes, so a later registration under the same
        // name, which gets a new ID, starts empty.
        _factStore.RemoveFactData(fact);
        _dictFacts.Remove(strName);
      }
    }

    // Find the named fact.
    public Fact<T> Find<T>(string strName)
    {
      IFact fact;
      // An unknown name leaves fact null, so this returns null; a known name with another T throws
      // on the cast.
      _dictFacts.TryGetValue(strName, out fact);
      return (Fact<T>)fact;
    }

    /// <summary>
    /// Names already in the target keep the target's fact; the fact from this collection is then
    /// discarded.
    /// </summary>
    internal void TransferTo(FactCollection factCollection)
    {
      // Add any name mappings from this collection to the target collection.
      // Allows existing ID's to be reused.
      foreach (KeyValuePair<string, IFact> kvpFact in _dictFacts)
        if (!factCollection._dictFacts.ContainsKey(kvpFact.Key))
        {
          // A moved fact now belongs to the target store, where its data goes.
          kvpFact.Value.FactStore = factCollection._factStore;
          factCollection._dictFacts.Add(kvpFact.Key, kvpFact.Value);
        }

      // Cleared afterwards so that no fact is reachable from both collections.
      _dictFacts.Clear(); // We're migrating, so remove these facts.
    }
  }
}
