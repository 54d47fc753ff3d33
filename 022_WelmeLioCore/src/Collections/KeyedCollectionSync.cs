using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

namespace WelmeLio.Core.Collections
{
    /// <summary>
    ///  Generic Collection Synchronizer
    /// </summary>
    /// <type name="TKey">Unique key type</type>
    /// <type name="TSource">Source Object our collectino collects.</type>
    /// <type name="TDest">Destiantion bject our collectio collects.</type>
    public class KeyedCollectionSync<TKey, TSource, TDest>
    {
        /// <summary>
        /// Holds all the collections we are doing differencing on.
        /// </summary>
        private Dictionary<TKey, ValuePair> m_dictAmalgamated = new Dictionary<TKey, ValuePair>();

        public void Clear()
        {
            m_dictAmalgamated.Clear();
        }

        /// <summary>
        /// Add a single Source
        /// </summary>
        /// <param name="tKey">Unique Key.</param>
        /// <param name="tValue">Value to add to Source.</param>
        public void AddSource(TKey tKey, TSource tValue)
        {
            ValuePair vpValue;
            if (!m_dictAmalgamated.TryGetValue(tKey, out vpValue))
            {
                vpValue = new ValuePair();
                // Each key owns one pair that holds both sides; a repeated AddSource for the same
                // key overwrites the earlier source value.
                m_dictAmalgamated.Add(tKey, vpValue);
            }

            // Adding a null value leaves the key present, but the pair then counts as absent on
            // that side.
            vpValue.UpdateSource(tValue);
        }

        /// <summary>
        /// Add a single Destination
        /// </summary>
        /// <param name="tKey">Unique Key.</param>
        /// <param name="tValue">Value to add to Dest.</param>
        public void AddDest(TKey tKey, TDest tValue)
        {
            ValuePair vpValue;
            if (!m_dictAmalgamated.TryGetValue(tKey, out vpValue))
            {
                vpValue = new ValuePair();
                m_dictAmalgamated.Add(tKey, vpValue);
            }

            vpValue.UpdateDest(tValue);
        }

        /// <summary>
        /// Add items to Source Collection.
        /// </summary>
        /// <param name="dictAdd">Collection of items to add.</param>
        public void AddSource(IDictionary<TKey, TSource> dictAdd)
        {
            ValuePair vpValue;
            foreach (KeyValuePair<TKey, TSource> kvpValue in dictAdd)
            {
                if (!m_dictAmalgamated.TryGetValue(kvpValue.Key, out vpValue))
                {
                    vpValue = new ValuePair();
                    m_dictAmalgamated.Add(kvpValue.Key, vpValue);
                }

                // Entries from the dictionary overwrite any source values already stored under the
                // same key.
                vpValue.UpdateSource(kvpValue.Value);
            }
        }

        /// <summary>
        /// Add items to Destination Collection.
        /// </summary>
        /// <param name="dictAdd">Collection of items to add.</param>
        public void AddDest(IDictionary<TKey, TDest> dictAdd)
        {
            ValuePair vpValue;
            foreach (KeyValuePair<TKey, TDest> kvpValue in dictAdd)
            {
                if (!m_dictAmalgamated.TryGetValue(kvpValue.Key, out vpValue))
                {
                    vpValue = new ValuePair();
                    m_dictAmalgamated.Add(kvpValue.Key, vpValue);
                }

                // Entries from the dictionary overwrite any destination values already stored
                // under the same key.
                vpValue.UpdateDest(kvpValue.Value);
            }
        }

        /// <summary>
        /// Callback call to make changes to one of the two collections.
        /// </summary>
        /// <param name="saAction">The action to do on the collectio.</param>
        /// <param name="tKey">The associated key to this action.</param>
        /// <param name="vpValues">The values that correspond to this item.</param>
        public delegate void UpdateListCallback(SyncAction saAction, TKey tKey, ValuePair vpValues);

        /// <summary>
        /// Document the Source and Destination of our two-way Synchronization operation.
        /// </summary>
        public enum SyncDirection
        {
            SourceToDest,   // Only item found in Source will diffs matter, i.e. to create one way Source -> Dest Sync.
            BothInclusive,  // BothExclusive Sync, use Result.Action to determine what to do.
            BothExclusive   // Simple Exclusion (as apposed to Intersect)
        }

        /// <summary>
        /// Document the possible actions the callback may want to do.
        /// </summary>
        public enum SyncAction
        {
            AddSoure, // Add to Source collection.
            AddDest, // Add to Destination collection.
            RemoveSource, // Remove from source collection.
            RemoveDest,   // Remove from Destination colection.
            UpdateDest    // Update the item in the Destination collection.
        }

        /// <summary>
        /// Convert the objects w/in the collectionas you see fit and do an object comparison.
        /// This is called at the Value pair level.
        /// </summary>
        /// <param name="vpValues">The value pair to comprae.</param>
        /// <returns>true if objects evaluatd to same, false if different.</returns>
        public delegate bool ObjectsEqualCallback(ValuePair vpValues);

        /// <summary>
        /// Call to process created introspection list.
        /// </summary>
        public void ProcessDifferences(SyncDirection sdDirection, UpdateListCallback delListUpdate)
        {
            // With no equality callback, no pair is ever reported as Different, so updates are
            // never raised.
            ProcessDifferences(sdDirection, null, delListUpdate);
        }

        /// <summary>
        /// Call to process created introspection list.
        /// </summary>
        public void ProcessDifferences(SyncDirection sdDirection, ObjectsEqualCallback delObjectsEqual, UpdateListCallback delListUpdate)
        {
            // enumerate through the structure
            foreach (KeyValuePair<TKey, ValuePair> kvpSync in m_dictAmalgamated)
            {
                // Determine how we should act on this item
                ValuePair.Difference sdAction = kvpSync.Value.GetDifference(delObjectsEqual);
                // Callbacks run while the dictionary is being enumerated, so a callback that calls
                // Add or Clear on this instance throws an InvalidOperationException.
                switch (sdAction)
                {
                    // Process item different from source.
                    case ValuePair.Difference.Different:

                        // A differing item only produces an action for SourceToDest; both Both
                        // modes ignore changed values.
                        switch (sdDirection)
                        {
                            case SyncDirection.SourceToDest:
                                delListUpdate(SyncAction.UpdateDest, kvpSync.Key, kvpSync.Value);
                                break;
                        }
                        break;

                    case ValuePair.Difference.SourceOnly:
                        switch (sdDirection)
                        {
                            case SyncDirection.SourceToDest:
                                delListUpdate(SyncAction.AddDest, kvpSync.Key, kvpSync.Value);
                                break;

                            case SyncDirection.BothInclusive:
                                delListUpdate(SyncAction.AddDest, kvpSync.Key, kvpSync.Value);
                                break;

                            // Exclusive mode removes the one-sided item instead of copying it
                            // across.
                            case SyncDirection.BothExclusive:
                                delListUpdate(SyncAction.RemoveSource, kvpSync.Key, kvpSync.Value);
                                break;

                            default:
                                break;
                        }
                        break;

                    case ValuePair.Difference.DestOnly:
                        switch (sdDirection)
                        {
                            // One-way sync deletes destination items that have no source.
                            case SyncDirection.SourceToDest:
                                delListUpdate(SyncAction.RemoveDest, kvpSync.Key, kvpSync.Value);
                                break;

                            case SyncDirection.BothInclusive:
                                // Inclusive mode copies a destination-only item back into the
                                // source.
                                delListUpdate(SyncAction.AddSoure, kvpSync.Key, kvpSync.Value);
                                break;

                            case SyncDirection.BothExclusive:
                                delListUpdate(SyncAction.RemoveDest, kvpSync.Key, kvpSync.Value);
                                break;

                            default:
                                break;
                        }
                        break;

                    case ValuePair.Difference.None:
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Enumerate through different items only.
        /// </summary>
        /// <param name="delObjectsEqual">Callback to determine what's different, Null, No Op.</param>
        /// <returns>Value pairs that differ.</returns>
        public IEnumerable<ValuePair> Differences(ObjectsEqualCallback delObjectsEqual)
        {
            // enumerate through the structure
            foreach (KeyValuePair<TKey, ValuePair> kvpSync in m_dictAmalgamated)
            {
                // evaluate difference to see if this is something we should act on.
                if (kvpSync.Value.GetDifference(delObjectsEqual) != ValuePair.Difference.None)
                {
                    // Pairs that exist on one side only are also yielded, even when no callback is
                    // given.
                    yield return kvpSync.Value;
                }
            }
        }

        /// <summary>
        /// Enumerate through Source only list.
        /// </summary>
        /// <returns>Collection of values that exist in source and not in Destination.</returns>
        public IEnumerable<TSource> SourceOnly()
        {
            // enumerate through the structure
            foreach (KeyValuePair<TKey, ValuePair> kvpSync in m_dictAmalgamated)
            {
                // evaluate difference to see if this is something we should act on.
                if (kvpSync.Value.GetDifference(null) == ValuePair.Difference.SourceOnly)
                {
                    // The key is not returned, only the source value.
                    yield return kvpSync.Value.Source;
                }
            }
        }

        /// <summary>
        /// Enumerate through the destination only list.
        /// </summary>
        /// <returns>Collection of values that exist in destination and not in Source.</returns>
        public IEnumerable<TDest> DestinationOnly()
        {
            // enumerate through the structure
            foreach (KeyValuePair<TKey, ValuePair> kvpSync in m_dictAmalgamated)
            {
                // evaluate difference to see if this is something we should act on.
                if (kvpSync.Value.GetDifference(null) == ValuePair.Difference.DestOnly)
                {
                    // The key is not returned, only the destination value.
                    yield return kvpSync.Value.Dest;
                }
            }
        }

        /// <summary>
        /// Class to work as stand in for 2 conflicting collections.
        /// </summary>
        public class ValuePair
        {
            /// <summary>
            /// Work as the Source value, can be null.
            /// </summary>
            private TSource m_tSource = default(TSource);

            /// <summary>
            /// Work as the destination value, can be null.
            /// </summary>
            private TDest m_tDest = default(TDest);

            /// <summary>
            /// Constructor only internal so not to clutter up TKey, TSource and TDest constructor array.
            /// </summary>
            internal ValuePair() { }

            /// <summary>
            /// Called to Get/Set Source.
            /// </summary>
            public TSource Source
            {
                get
                {
                    return m_tSource;
                }
                set
                {
                    m_tSource = value;
                }
            }

            /// <summary>
            /// Called to Get/Set Destination
            /// </summary>
            public TDest Dest
            {
                get
                {
                    return m_tDest;
                }
                set
                {
                    m_tDest = value;
                }
            }

            /// <summary>
            /// Type of differences we may have.
            /// </summary>
            public enum Difference
            {
                /// <summary>
                /// Difference values are plain codes, not flags; DestOnly (3) is not Different
                /// combined with SourceOnly.
                /// </summary>
                None = 0,               // No difference and we could care less.
                Different = 0x0001,     // Item is different.
                SourceOnly = 0x0002,    // Exists in our Source collection.
                DestOnly = 0x0003       // Exists in our destination collection.
            }

            /// <summary>
            /// Get Difference type.
            /// </summary>
            /// <param name="delObjectsEqual">Compare function to acknowledge same or different.</param>
            /// <returns>The kind of difference between source and destination.</returns>
            public Difference GetDifference(ObjectsEqualCallback delObjectsEqual)
            {
                // Source is null
                if (m_tSource == null)
                {
                    // Both are null
                    if (m_tDest == null)
                    {
                        // A key whose two values were both set to null reports no difference.
                        return Difference.None;
                    }

                    // Only source is null
                    return Difference.DestOnly;
                }
                // For a value-type TSource or TDest these null checks are always false, so that
                // side always counts as present.
                if (m_tDest == null)
                {
                    return Difference.SourceOnly;
                }

                // Got an equals callback
                if (delObjectsEqual != null)
                {
                    // The callback sees the whole pair, so it can compare Source and Dest by any
                    // rule it chooses.
                    if (!delObjectsEqual(this))
                    {
                        return Difference.Different;
                    }

                    return Difference.None;
                }

                // Without a callback, two present values are treated as equal.
                return Difference.None;
            }

            /// <summary>
            /// Internally for keycollectionsync only to update source.
            /// </summary>
            /// <param name="tNew">New value to put into source.</param>
            internal void UpdateSource(TSource tNew)
            {
                m_tSource = tNew;
            }

            /// <summary>
            /// Internally for keycollectionsync only to update destination.
            /// </summary>
            /// <param name="tNew">New value to put into destination.</param>
            internal void UpdateDest(TDest tNew)
            {
                m_tDest = tNew;
            }
        }
    }
}
