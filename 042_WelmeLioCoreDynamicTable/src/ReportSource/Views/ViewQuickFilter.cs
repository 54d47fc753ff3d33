using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.Helper;

namespace WelmeLio.Core.DynamicTable.ReportSource.Views
{
	/// <summary>
	/// The purpose of this class is to create a quick filter - based
	/// on the same behaviour as the autofilter in Excel,
	/// a selected table acts as the basis for the view.
	/// The filter can be
	/// set so that the view instantiates from the original, or is 
	/// dynamically - on a static snap-shot - kept up-to date.
	/// Unlike a simple view, if the columns are changed in a quick filter,
	/// it reverts to a simple view, and also does not maintain a filter.
	/// In addition to a static binding with the regeneration of a 
	/// filtered view, the timing of the regeneration is controlled
	/// in a background process - whereby each time that the background process
	/// operates the filter is applied for an amount of time.
	/// 
	/// However there are difficulties in handling changed views and 
	/// addition/subtraction of rows in order to be used in the Application.
    /// The original does not have this, here it is more complex.
    /// </summary>
	public class ViewQuickFilter : View
    {
		List<string> _listFilterCompiled;

	    Queue<ulong> _queRowQueue;

		bool _bQueueing;

		public ViewQuickFilter( View viewSource ): this( viewSource.Source )
		{
			// Background batching is turned on when the table has more than 20000 cells. Each
			// batch is sized at about 5000 cells, so 10 columns gives 500 rows per batch.
			int intCount = Source.Rows.Count * Source.Columns.Count;
			Background = intCount > 20000;
			_intProcessRowCount = 5000 / Math.Max( 1, Source.Columns.Count );
		}

        private string _strFilter = string.Empty;
        private int _intProcessRowCount = 1;

        public ViewQuickFilter( Table tblOwner )
            :
            base( tblOwner, true )
        {
            int intCount = Source.Rows.Count * Source.Columns.Count;
            Background = intCount > 20000;
            _intProcessRowCount = 5000 / Math.Max( 1, Source.Columns.Count );
        }

		protected override void Dispose( bool bDisposing )
		{
			base.Dispose( bDisposing );
		}

		public string Filter
		{
			get
			{
				_CheckDisposed();
				return _strFilter;
			}
			set
			{
				_CheckDisposed();
                // Null is stored as an empty string, and the comparison ignores case, so "Abc"
                // replacing "abc" does not trigger a refresh.
                value = string.IsNullOrEmpty( value ) ? string.Empty : value;
				if( string.Compare( value, _strFilter, StringComparison.OrdinalIgnoreCase ) != 0 )
				{
					// We need a structure change on the rows
				    _strFilter = value;

				    // When the background processing is going on
				    // then we need to restart it. 
					if( _strFilter.Length > 0 )
                    {
                        // Each word must appear somewhere in the row. Diacritics are removed here
                        // and again from the cell text, so both sides are compared in the same
                        // form.
                        _listFilterCompiled = new List<string>( _strFilter.ExtractWords().Select( word => word.RemoveDiacritics() ) );
                    }
				    else
                        _listFilterCompiled = null;

					// if we are building from scratch - then the updating
					// must take place in one uninterrupted operation - hence
					// we drop the queue if it was filling

					if( _queRowQueue != null )
						_queRowQueue.Clear();

					// Force a rebuild
					MarkRefreshRows();
				}
			}
		}

		/// <summary>
		/// Sets he backgound option - for incremental regeneration of the view
		/// </summary>
		public bool Background
		{
			get
			{
				return _queRowQueue != null;
			}
			set
			{
				// Manage incremental view generation
				if( value )
				{
					if( _queRowQueue == null )
						_queRowQueue = new Queue<ulong>();
				}
				else
				{
					_queRowQueue = null;
				}
			}
		}

		/// <summary>
		/// For background operations, this is the number of rows to
		/// process at a single time.
		/// </summary>
		public int ProcessRowCount
		{
			get { return _intProcessRowCount; }
			set
			{
				// Only values set through this property are clamped to the range 100 to 10000. The
				// constructors can set smaller values, for example 5000 / 100 columns gives 50.
				value = Math.Max( 100, value );
				value = Math.Min( 10000, value );
				_intProcessRowCount = value;
			}
		}

		/// <summary>
		/// Opportunity to ask for more background processing.
		/// </summary>
		/// <returns></returns>
		public bool HaveItemsQueued()
		{
			if( _queRowQueue == null )
				return false;
			return _queRowQueue.Count > 0;
		}

        /// <summary>
        /// Does the background part
        /// </summary>
        /// <returns></returns>
		public int ProcessBlock()
		{
			if( _queRowQueue == null )
				return 0;

			int intLastIndex = 0;
			Row rFrom;
			RowCollection rcSourceRows = this.Source.Rows;

			// refresh the rows list
			RefreshRows( false );

			// Both the current queue length and the batch size limit the loop. Because each
			// dequeue shortens the queue, a queue of 10 stops after 5 rows.
			while( intLastIndex < _queRowQueue.Count && intLastIndex < _intProcessRowCount )
			{
				// A queued ID is expected to resolve to a row, since it is passed straight on to
				// the match test.
				rFrom = rcSourceRows.GetFromID(_queRowQueue.Dequeue());
				if( _IsRowMatch( rFrom ) )
					Rows._Add( rFrom );
				intLastIndex++;
			}

			return _queRowQueue.Count;
		}

		/// <summary>
		/// Wihtin the background process this returns the number of items
		/// that have been processed to date
		/// </summary>
		public int ItemsProcessed
		{
			get
			{
				// Rows that were never queued, such as those in an empty-filter pass, still count
				// as processed.
				return _queRowQueue == null ? 0 : Source.Rows.Count - _queRowQueue.Count;
			}
		}

		private void IsMatch( string strFilter, bool[] matchFlags )
		{
			if( this._listFilterCompiled != null )
			{
                // performance hit - avoid if possible by making the incoming information
                // without diacritics.
                strFilter = strFilter.RemoveDiacritics();
                for( int ndxFilter = 0; ndxFilter < _listFilterCompiled.Count; ndxFilter++ )
                {
                    // Each flag records whether its word was found in any column, so a row matches
                    // only when all words are found across its columns combined.
                    if ( strFilter.IndexOf( _listFilterCompiled[ ndxFilter ], StringComparison.InvariantCultureIgnoreCase ) != -1 )
                        matchFlags[ ndxFilter ] = true;
                }
			}
		}

		public bool IsAnyMatch( string strFilter )
		{
			if( this._listFilterCompiled != null )
			{
                strFilter = strFilter.RemoveDiacritics();

                // return compares -1 with all
                return _listFilterCompiled.Any( item => !( strFilter.IndexOf( item, StringComparison.InvariantCultureIgnoreCase ) == -1 ) );
			}
			return false;
		}

		public override bool RefreshRows( bool bForce )
		{
			if( bForce && _queRowQueue != null )
				_queRowQueue.Clear();
			return base.RefreshRows( bForce );
		}

		protected override bool AutoSyncRowChanges()
		{
			return false;
		}

		protected override bool FilterRowsBegin()
		{
			_bQueueing = true;
			if( _queRowQueue != null )
				_queRowQueue.Clear();

			return base.FilterRowsBegin();
		}

		protected override bool FilterRow( Row rowFilter )
		{
			// Rows are accepted only between FilterRowsBegin and FilterRowsEnd, and any other call
			// rejects the row.
			if( ! _bQueueing )
				return false;

			// fast filter
			if( string.IsNullOrEmpty( _strFilter ) )
				return true;

			if( _queRowQueue != null )
			{
				// background use
				_queRowQueue.Enqueue( rowFilter.ID );
				return false;
			}
			else
			{
				return _IsRowMatch( rowFilter );
			}
		}

		protected override bool FilterRowsEnd()
		{
			_bQueueing = false;
			return base.FilterRowsEnd();
		}

        protected override bool OnSchemaChanged()
        {
            return true;
        }

        private bool _IsRowMatch( Row rowFilter )
        {
            string strCell;
            // This requires a non-empty filter, because the compiled word list is null when the
            // filter is empty.
            bool[] matchFlags = new bool[_listFilterCompiled.Count];
            foreach (Column col in this.Columns)
            {
                strCell = col.FormatValueForDisplay(rowFilter[col]);
                IsMatch(strCell, matchFlags);
            }

            return matchFlags.All(flag => flag);
        }
    }
}
