/*
 * Keyed value store whose key type must be IConvertible. Each GetValue overload takes a default,
 * and the generic one returns the value as TConv.
 */
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Serialisation.Collections.Interfaces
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
