using System;

namespace WelmeLio.Core.TextTable.Storage.Shared
{
	/// <summary>
	/// Creates new identifiers for rows and columns of a text table. These identifiers
	/// are handed out in sequence and do not reflect any special algorithm.
	/// </summary>
	public class IDFactory
	{
		/// <summary>
		/// The id of col
		/// </summary>
		private uint _uintColumnID = 0;
		/// <summary>
		/// the id of the row
		/// </summary>
		private ulong _lngRowID = 0;

        /// <summary>
        /// Gives the next column ID.
        /// </summary>
        internal uint NextColumnID()
        {
            // Post-increment: the first id returned is 0 and the counter then holds the next id to
            // give out.
            return _uintColumnID++;
        }

        internal ulong NextRowID()
        {
            return _lngRowID++;
        }

        internal void SyncColumnID(uint columnID)
        {
            // Never moves the counter back; syncing with column 7 makes the next id at least 8.
            _uintColumnID = System.Math.Max(columnID + 1, _uintColumnID);
        }

        internal void SyncRowID(ulong rowID)
        {
            _lngRowID = System.Math.Max(rowID + 1, _lngRowID);
        }

        /// <summary>
        /// Makes sure the current factory is in sync with the columns and rows
        /// </summary>
        /// <param name="idFactory">The factory to sync with.</param>
        internal void Sync(IDFactory idFactory)
        {
            // Adds one to the other factory's counter, which already holds its next id, so this
            // factory skips one more; other at 5 gives this at least 6.
            this._uintColumnID = System.Math.Max(idFactory._uintColumnID + 1, this._uintColumnID);
            this._lngRowID = System.Math.Max(idFactory._lngRowID + 1, this._lngRowID);
        }
        
        /// <summary>
        /// Makes sure the current factory is in sync with the columns
        /// </summary>
        /// <param name="idFactory">The factory to sync with.</param>
        internal void SyncColumnID(IDFactory idFactory)
        {
            this._uintColumnID = System.Math.Max(idFactory._uintColumnID + 1, this._uintColumnID);
        }

        /// <summary>
        /// Makes sure the current factory is in sync with the rows.
        /// </summary>
        /// <param name="idFactory">The factory to sync with.</param>
        internal void SyncRowID(IDFactory idFactory)
        {
            this._lngRowID = System.Math.Max(idFactory._lngRowID + 1, this._lngRowID);
        }

        /// <summary>
        /// Restarts both counters at 0, so later ids can repeat ids already in use.
        /// </summary>
        internal void Reset()
        {
            _uintColumnID = 0;
            _lngRowID = 0;
        }
	}
}
