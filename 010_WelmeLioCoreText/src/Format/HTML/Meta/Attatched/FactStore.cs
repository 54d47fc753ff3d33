/*
 * Stores values of named facts against identifiable objects. An outer map keyed by the object's ID
 * holds an inner map from fact ID to value. Facts are registered through the Facts collection tied
 * to this store. Every get and set throws ArgumentException for a fact whose FactStore is another
 * store. Unset values read back as the fact's Default. TransferTo moves the registrations and all
 * stored values to another store and empties this one.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Text.Format.HTML.Document;
using WelmeLio.Core.Text.Format.HTML.Document.Interface;

namespace WelmeLio.Core.Text.Format.HTML.Meta.Attatched
{
  public class FactStore
  {
    private readonly FactCollection _factCollection;
    /// <summary>
    /// Outer key is the object ID and inner key is the fact ID; an inner map is created on the
    /// first set for an object.
    /// </summary>
    private readonly Dictionary<ulong, Dictionary<UInt32, object>> _dictFacts = new Dictionary<ulong, Dictionary<uint, object>>();

    public FactStore()
    {
      _factCollection = new FactCollection(this);
    }

    public FactCollection Facts
    {
      get { return _factCollection; }
    }

    public object this[IIdentifiable idObject, IFact factType]
    {
      get { return GetValue(idObject, factType); }
      set { SetValue(idObject, factType, value); }
    }

    public T GetValue<T>(IIdentifiable idObject, Fact<T> factType)
    {
      // A fact registered with another store is rejected rather than quietly returning its
      // default.
      if (!ReferenceEquals(factType.FactStore, this))
        throw new ArgumentException("Fact is not registered with this store.");

      Dictionary<UInt32, object> dictFactTypes;

      // Both levels must match: an object with no entry, or without this fact, yields Default.
      if (_dictFacts.TryGetValue(idObject.ID, out dictFactTypes))
        if (dictFactTypes.ContainsKey(factType.ID))
          return (T)dictFactTypes[factType.ID];
      return factType.Default;
    }

    public void SetValue<T>(IIdentifiable idObject, Fact<T> factType, T tValue)
    {
      if (!ReferenceEquals(factType.FactStore, this))
        throw new ArgumentException("Fact is not registered with this store.");

      Dictionary<UInt32, object> dictFactTypes;

      if (!_dictFacts.TryGetValue(idObject.ID, out dictFactTypes))
      {
        dictFactTypes = new Dictionary<uint, object>();
        _dictFacts.Add(idObject.ID, dictFactTypes);
      }
      // Setting the same fact twice overwrites the earlier value.
      dictFactTypes[factType.ID] = tValue;
    }

    /// <summary>
    /// Untyped form used by the indexer; it returns the stored object boxed.
    /// </summary>
    public object GetValue(IIdentifiable idObject, IFact factType)
    {
      if (!ReferenceEquals(factType.FactStore, this))
        throw new ArgumentException("Fact is not registered with this store.");

      Dictionary<UInt32, object> dictFactTypes;

      if (_dictFacts.TryGetValue(idObject.ID, out dictFactTypes))
        if (dictFactTypes.ContainsKey(factType.ID))
          return dictFactTypes[factType.ID];
      return factType.Default;
    }

    public void SetValue(IIdentifiable idObject, IFact factType, object tValue)
    {
      if (!ReferenceEquals(factType.FactStore, this))
        throw new ArgumentException("Fact is not registered with this store.");

      Dictionary<UInt32, object> dictFactTypes;

      if (!_dictFacts.TryGetValue(idObject.ID, out dictFactTypes))
      {
        dictFactTypes = new Dictionary<uint, object>();
        _dictFacts.Add(idObject.ID, dictFactTypes);
      }
      dictFactTypes[factType.ID] = tValue;
    }

    /// <summary>
    /// Drops every fact value held for one object.
    /// </summary>
    public void RemoveItem(IIdentifiable idObject)
    {
      _dictFacts.Remove(idObject.ID);
    }

    public void Clear()
    {
      _dictFacts.Clear();
    }

    // Called when the Fact is unregistered
    // Removes the associated data.
    internal void RemoveFactData(IFact factType)
    {
      // Removes this fact's ID from each object's inner map; inner maps left empty are kept.
      foreach (KeyValuePair<ulong, Dictionary<uint, object>> kvpFact in _dictFacts)
        kvpFact.Value.Remove(factType.ID);
    }

    internal void TransferTo(FactStore factStore)
    {
      // Registrations move first. FactCollection.TransferTo repoints each moved fact's FactStore
      // to the target, so the ownership checks pass there.
      _factCollection.TransferTo(factStore._factCollection);

      // Transfer ID mappings to the new store, reusing as much as possible.
      foreach (KeyValuePair<ulong, Dictionary<uint, object>> kvpStore in _dictFacts)
        factStore._dictFacts[kvpStore.Key] = kvpStore.Value;

      // Clearing stops both stores from sharing the same inner dictionaries.
      _dictFacts.Clear(); // Migrated, so remove.
    }
  }
}
