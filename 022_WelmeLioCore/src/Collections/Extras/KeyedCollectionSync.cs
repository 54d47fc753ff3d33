/*
 * Merges two keyed sets, a source side and a destination side, into one dictionary from key to
 * ValuePair, then reports how the two sides differ. The AddSource and AddDest overloads create a
 * pair the first time a key is seen and fill in one side, so they can be called in any order
 * before comparing. ProcessDifferences classifies each pair through ValuePair.GetDifference and
 * turns that class into a SyncAction for the caller's callback, according to the SyncDirection.
 * Differences, SourceOnly and DestinationOnly give the same classification as lazy sequences.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.Collections.Extras
{
	public class KeyedCollectionSync<TKey, TSource, TDest>
	{
		/// <summary>
		/// There is one entry per key seen on either side; a key seen on only one side leaves the
		/// other side of its pair at the type's default.
		/// </summary>
		readonly Dictionary<TKey, ValuePair> _dictAmalgamated = new Dictionary<TKey, ValuePair>();

		public void Clear()
		{
			this._dictAmalgamated.Clear();
		}

		public void AddSource(TKey tKey, TSource tValue)
		{
			// Adding a key again overwrites only this side of the existing pair. Adding a null
			// value leaves the side counting as missing, because GetDifference treats null as
			// absent.
			if (!this._dictAmalgamated.TryGetValue(tKey, out ValuePair vpValue))
			{
				vpValue = new ValuePair();
				
				this._dictAmalgamated.Add(tKey, vpValue);
			}
			
			vpValue.UpdateSource(tValue);
		}

		public void AddDest(TKey tKey, TDest tValue)
		{
			if (!this._dictAmalgamated.TryGetValue(tKey, out ValuePair vpValue))
			{
				vpValue = new ValuePair();

				this._dictAmalgamated.Add(tKey, vpValue);
			}
			
			vpValue.UpdateDest(tValue);
		}

		//--------------------------------------------------------------------
		public void AddSource(IDictionary<TKey, TSource> dictAdd)
		{
			foreach(KeyValuePair<TKey, TSource> kvpPair in dictAdd)
			{
				if (!this._dictAmalgamated.TryGetValue(kvpPair.Key, out ValuePair vpValues))
				{
					vpValues = new ValuePair();
				
					this._dictAmalgamated.Add(kvpPair.Key ,vpValues);
				}
				
				vpValues.UpdateSource(kvpPair.Value);
			}
		}

		//--------------------------------------------------------------------
		public void AddDest(IDictionary<TKey, TDest> dictAdd)
		{
			foreach(KeyValuePair<TKey, TDest> kvpPair in dictAdd)
			{
				if (!this._dictAmalgamated.TryGetValue(kvpPair.Key, out ValuePair vpValues))
				{
					vpValues = new ValuePair();
				
					this._dictAmalgamated.Add(kvpPair.Key ,vpValues);
				}
				
				vpValues.UpdateDest(kvpPair.Value);
			}
		}

		//--------------------------------------------------------------------
		public void ProcessDifferences(SyncDirection sdDirection, UpdateListCallback delListUpdate)
		{ this.ProcessDifferences(sdDirection, null, delListUpdate); }

		//--------------------------------------------------------------------
		public void ProcessDifferences(SyncDirection sdDirection, ObjectsEqualCallback delObjectsEqual, UpdateListCallback delListUpdate)
		{
			// The callback runs while the dictionary is being enumerated, so it must not add new
			// keys or call Clear on this instance, or the enumerator throws on its next step.
			foreach (KeyValuePair<TKey, ValuePair> kvpPair in this._dictAmalgamated)
			{               
				switch (kvpPair.Value.GetDifference(delObjectsEqual))
				{
					// Different arises only when an equality callback was passed and returned
					// false, and only SourceToDest acts on it.
					case ValuePair.Difference.Different:
						if (sdDirection == SyncDirection.SourceToDest)
						{
							delListUpdate(SyncAction.UpdateDest, kvpPair.Key, kvpPair.Value);
						}
						break;

					case ValuePair.Difference.SourceOnly:
					// Example: a key with only a source value yields AddDest under SourceToDest or
					// BothInclusive, but RemoveSource under BothExclusive.
					switch (sdDirection)
					{
						case SyncDirection.SourceToDest:
							delListUpdate(SyncAction.AddDest, kvpPair.Key, kvpPair.Value);
							break;

						case SyncDirection.BothInclusive:
							delListUpdate(SyncAction.AddDest, kvpPair.Key, kvpPair.Value);
							break;

						case SyncDirection.BothExclusive:
							delListUpdate(SyncAction.RemoveSource, kvpPair.Key, kvpPair.Value);
							break;
					}
					break;

					case ValuePair.Difference.DestOnly:
						// This mirrors the source-only case: SourceToDest and BothExclusive drop
						// the destination entry, while BothInclusive copies it back as AddSoure.
						switch (sdDirection)
						{
							case SyncDirection.SourceToDest:
								delListUpdate(SyncAction.RemoveDest, kvpPair.Key, kvpPair.Value);
								break;

							case SyncDirection.BothInclusive:
								delListUpdate(SyncAction.AddSoure, kvpPair.Key, kvpPair.Value);
								break;

							case SyncDirection.BothExclusive:
								delListUpdate(SyncAction.RemoveDest, kvpPair.Key, kvpPair.Value);
								break;
						}
						break;
				}
			}
		}

		//--------------------------------------------------------------------
		public IEnumerable<ValuePair> Differences(ObjectsEqualCallback delObjectsEqual)
		{
			// Each pair is classified only as the caller iterates, so the equality callback runs
			// at that time.
			foreach (KeyValuePair<TKey, ValuePair> kvpPair in this._dictAmalgamated)
			{               
				if (kvpPair.Value.GetDifference(delObjectsEqual) != ValuePair.Difference.None)
				{
					yield return kvpPair.Value;
				}
			}
		}

		//--------------------------------------------------------------------
		public IEnumerable<TSource> SourceOnly()
		{
			foreach (KeyValuePair<TKey, ValuePair> kvpPair in this._dictAmalgamated)
			{               
				// A null callback is enough here, because the one-sided cases are decided before
				// any callback would be consulted.
				if (kvpPair.Value.GetDifference(null) == ValuePair.Difference.SourceOnly)
				{
					yield return kvpPair.Value.Source;
				}
			}
		}

		//--------------------------------------------------------------------
		public IEnumerable<TDest> DestinationOnly()
		{
			foreach (KeyValuePair<TKey, ValuePair> kvpPair in this._dictAmalgamated)
			{               
				if (kvpPair.Value.GetDifference(null) == ValuePair.Difference.DestOnly)
				{
					yield return kvpPair.Value.Dest;
				}
			}
		}

		//--------------------------------------------------------------------
		public class ValuePair
		{
			TSource _tSource;
			TDest   _tDest;

			internal ValuePair()
			{}

			public TSource Source
			{
				set{ this._tSource = value; }
				get{ return this._tSource;  }
			}
			
			public TDest Dest
			{
				set{ this._tDest = value; }
				get{ return this._tDest;  }
			}

			/// <summary>
			/// The checks run in order: missing source, then missing destination, then the
			/// callback. A non-nullable value type never equals null, so that side counts as
			/// present even if never set. When both sides are present and no callback is given, the
			/// pair counts as None.
			/// </summary>
			public Difference GetDifference(ObjectsEqualCallback delObjectsEqual)
			{
				//note: 5/5 - Was just e == null, but not all types seem to like this
				if (Object.Equals(this._tSource, null))
				{
					if (Object.Equals(this._tDest, null))
					{
						return Difference.None;
					}
					else
					{
						return Difference.DestOnly;
					}
				}
				//note: 5/5 - Was just e == null, but not all types seem to like this
				else if (Object.Equals(this._tDest, null))
				{
					return Difference.SourceOnly;
				}
				else if (delObjectsEqual != null)
				{
					if (!delObjectsEqual(this))
					{
						return Difference.Different;
					}
					else
					{
						return Difference.None;
					}
				}
				else
				{
					return Difference.None;
				}
			}
			
			internal void UpdateSource(TSource tNew)
			{
				this._tSource = tNew;
			}

			internal void UpdateDest(TDest tNew)
			{
				this._tDest = tNew;
			}

			//--------------------------------------------------------------------
			public enum Difference
			{
				None,
				Different,
				SourceOnly,
				DestOnly,
			}
		}

		/// <summary>
		/// Receives a pair with both sides present and returns true when they should count as
		/// equal.
		/// </summary>
		public delegate bool ObjectsEqualCallback(ValuePair vpValues);
		public enum SyncAction
		{
			AddSoure,
			AddDest,

			RemoveSource,
			RemoveDest,
			
			UpdateDest,
		}
		
		/// <summary>
		/// SourceToDest makes the destination match the source, BothInclusive keeps the union of
		/// keys, and BothExclusive keeps only the keys present on both sides.
		/// </summary>
		public enum SyncDirection
		{
			SourceToDest,
			BothInclusive,
			BothExclusive,
		}

		public delegate void UpdateListCallback(SyncAction saAction, TKey tKey, ValuePair vpValues);
	}
}
