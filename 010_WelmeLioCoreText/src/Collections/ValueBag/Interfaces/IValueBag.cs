/*
 * Contract for a keyed value store with indexer access, fallback reads, typed conversion reads,
 * removal and key tests, enumerable as key/value pairs.
 */
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Collections.ValueBag.Interfaces
{
    public interface IValueBag<TID, TValue> : IEnumerable<KeyValuePair<TID, TValue>> where TID : IConvertible
    {
        int Count { get; }
        TValue this[TID tID] { get; set; }
        void SetValue(TID tID, TValue tValue);
        TValue GetValue(TID tID, TValue tDefault);
        TConv GetValue<TConv>(TID tID, TConv tDefault);
        void Remove(TID tID);
        void Clear();
        bool Contains(TID tID);
    }
}
