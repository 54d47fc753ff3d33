/*
 * Loads records from an IDataSource into a private working table, then hands the rows to a target
 * table. The calls must run in order: InitialiseSync builds the working table and a per-field
 * mapping list, LoadAsync pulls each record through FetchNext and writes it through that mapping,
 * and TransferResultSync moves the data into the target and disposes the working table. LoadInline
 * runs all three with an empty monitor. In the mapping list the position is the source field and
 * the value is the destination column index. A value of -1 drops the field, and a caller-supplied
 * -2 requests a new column at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WelmeLio.Core.Architecture.Threading.Background;
using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.DataOperation.Input
{
    public abstract class ImportData
    {
        private readonly IDataSource _dsSource;
        /// <summary>
        /// Stays null until the constructor copies caller mappings or InitialiseSync builds them.
        /// </summary>
        private List<int> _lstMappings;

		private Column _colNewColumnTemplate;
        private Table _tblLoad;

        /// <summary>
        /// Set when the target is null, or when it has no columns and no mappings were given;
        /// Process then widens the table for records with more fields.
        /// </summary>
        private bool _bDynamicSchema;

        protected ImportData(IDataSource dsSource) : this(dsSource, null)
        {
        }

        protected ImportData(IDataSource dsSource, IEnumerable<int> enumMappings)
        {
            _dsSource = dsSource;

            if (enumMappings != null)
            {
                _lstMappings = new List<int>(enumMappings);
            }
        }

        protected IDataSource Source
        {
            get { return _dsSource; }
        }

		public Column NewColumnTemplate
		{
			get { return _colNewColumnTemplate; }
			set { _colNewColumnTemplate = value; }
		}

        public abstract ColumnCollection GetSourceSchema(Column colNewTemplate);

        public void LoadInline(Table tblTarget)
        {
            InitialiseSync(tblTarget);
            LoadAsync(Monitor.Empty);
            TransferResultSync(tblTarget);
        }

        /// <summary>
        /// Must run before LoadAsync, since Process and ProcessDataRecord rely on _tblLoad and
        /// _lstMappings being set here.
        /// </summary>
        public void InitialiseSync(Table tblTarget)
        {
            int nTargetColumns = 0;

            if (tblTarget != null)
            {
                nTargetColumns = tblTarget.Columns.Count;
                _bDynamicSchema = tblTarget.Columns.Count == 0 &&
                    _lstMappings == null;
            }
            else
            {
                _bDynamicSchema = true;
            }

			if (_colNewColumnTemplate == null)
			{
				_colNewColumnTemplate = Column.CreateTemplate("Template", Column.StorageType.Text);
			}

			// Called once, before any record is fetched. In ImportFile this reads the header, so
			// the data records that follow start after it.
			ColumnCollection ccSource = GetSourceSchema(_colNewColumnTemplate);

            if (tblTarget == null || nTargetColumns == 0)
            {
                _tblLoad = new Table(ccSource);
                // Assigning _lstMappings here means the name-mapping branch below is reached only
                // for a target that already has columns.
                if (_lstMappings == null)
                {
                    CreateDefaultMappings(_tblLoad);
                }
            }
            else
            {
                _tblLoad = tblTarget.SchemaClone();
            }

            if (_lstMappings == null)
            {
                // Several source columns are matched by name. A single column maps by position, as
                // 0 to 0.
                if (ccSource.Count > 1)
                {
                    CreateNameMappings(ccSource, _tblLoad, true);
                }
                else
                {
                    CreateDefaultMappings(_tblLoad);
                }
            }
            else
            {
                CheckAddExtraMappingColumns(ccSource, _tblLoad);
            }

            // Stays set until Finalise clears it.
            _tblLoad.Cells.Loading = true;
        }

        public void LoadAsync(IMonitor monProgress)
        {
            try
            {
                // Finalise(true) runs only if the monitor is still executing. A cancelled or
                // failed load disposes the working table, so TransferResultSync then transfers
                // nothing. Exceptions are rethrown after that cleanup.
                Process(monProgress);
                Finalise(monProgress.IsExecuting());
            }
            catch(Exception)
            {
                Finalise(false);
                throw;
            }
        }

        public void TransferResultSync(Table tblTarget)
        {
            if (_tblLoad != null)
            {
                tblTarget.TransferDataFrom(_tblLoad);
            }

            CleanUp();
        }

        private void Process(IMonitor monProgress)
        {
            // Starts at 1 so the progress value equals the number of records written.
            int nLine = 1;
            List<string> astrLine;

            monProgress.SetMessageTemplate("Reading line <%TaskPosition%>");
            astrLine = _dsSource.FetchNext();

            while (astrLine != null)
            {
                // Cancellation is checked before each record, and any remaining records are left
                // unread.
                if (!monProgress.IsExecuting())
                {
                    break;
                }

                if (_bDynamicSchema)
                {
                    CheckColumnCount(astrLine, _tblLoad);
                }

                ProcessDataRecord(astrLine, _tblLoad);
                monProgress.UpdateProgress(nLine++);

                astrLine = _dsSource.FetchNext();
            }
        }

        private void Finalise(bool bSucessful)
        {
            if (_tblLoad != null)
            {
                _tblLoad.Cells.Loading = false;
            }

            if (!bSucessful)
            {
                CleanUp();
            }
        }

        private void CleanUp()
        {
            if (_tblLoad != null)
            {
                _tblLoad.Dispose();
                _tblLoad = null;
            }
        }

        private void CreateDefaultMappings(Table tblDest)
        {
            _lstMappings = new List<int>();

            for (int nIndex = 0; nIndex < tblDest.Columns.Count; nIndex++)
            {
                _lstMappings.Add(nIndex);
            }
        }

        /// <summary>
        /// Example: source [A, X] and destination [Y, A]. A is found at 1, giving mappings [1]. X
        /// is missing, so it is inserted at min(1, 2) = 1, making [Y, X, A]. The earlier mapping 1
        /// is then &gt;= 1 and is shifted to 2, so the final mappings are [2, 1].
        /// </summary>
        private void CreateNameMappings(ColumnCollection ccSource, Table tblDest, bool bAdd)
        {
            _lstMappings = new List<int>();

            try
            {
                tblDest.Columns.BeginEdit();

                for (int nIndex = 0; nIndex < ccSource.Count; nIndex++)
                {
                    Column colVar;
                    int nMap;

                    colVar = ccSource[nIndex];
                    nMap = tblDest.Columns.IndexOf(colVar.Name);

                    if (nMap == -1 && bAdd)
                    {
                        nMap = Math.Min(nIndex, tblDest.Columns.Count);
                        tblDest.Columns.InsertNextName(nMap, colVar.Name, _colNewColumnTemplate);

                        // Inserting a column moves later columns right, so earlier mappings at or
                        // past the insert point are bumped to keep pointing at the same columns.
                        for (int nPrev = 0; nPrev < _lstMappings.Count; nPrev++)
                        {
                            if (_lstMappings[nPrev] >= nMap)
                            {
                                _lstMappings[nPrev]++;
                            }
                        }
                    }

                    _lstMappings.Add(nMap);
                }
            }
            finally
            {
                // EndEdit sits in finally so a failed insert still closes the edit started by
                // BeginEdit.
                tblDest.Columns.EndEdit();
            }
        }

        private void CheckAddExtraMappingColumns(ColumnCollection ccSource, Table tblDest)
        {
            try
            {
                tblDest.Columns.BeginEdit();

                for (int nIndex = 0; nIndex < _lstMappings.Count; nIndex++)
                {
                    int nMap;

                    nMap = _lstMappings[nIndex];

                    // Example: mappings [0, -2] on a two-column table add the second source
                    // column's name at index 2, giving [0, 2]. A -2 with no matching source column
                    // becomes -1.
                    if (nMap == -2)
                    {
                        // Source column requested as a new column at the end of the table
                        if (nIndex < ccSource.Count)
                        {
                            nMap = tblDest.Columns.Count;
                            tblDest.Columns.InsertNextName(nMap, ccSource[nIndex].Name, _colNewColumnTemplate);
                            _lstMappings[nIndex] = nMap;
                        }
                        else
                        {
                            _lstMappings[nIndex] = -1;
                        }
                    }
                    else if (nMap < 0 || nMap >= tblDest.Columns.Count)
                    {
                        _lstMappings[nIndex] = -1;
                    }
                }
            }
            finally
            {
                tblDest.Columns.EndEdit();
            }
        }

        private void ProcessDataRecord(List<string> astrFields, Table tblDest)
        {
            Row rowNew;

            rowNew = tblDest.CreateRow();

            // Stops at the shorter of mappings and fields. Extra fields are ignored, and columns
            // for missing fields are left unset.
            for (int nIndex = 0; nIndex < _lstMappings.Count && nIndex < astrFields.Count; nIndex++)
            {
                int nMapIndex;

                nMapIndex = _lstMappings[nIndex];

                if (nMapIndex != -1)
                {
                    Column colDest;
                    string strCompare;
                    object objSet;

                    colDest = tblDest.Columns[nMapIndex];
                    strCompare = astrFields[nIndex];

                    // A value that fails conversion to the column's type is stored as the raw
                    // string.
                    if(colDest.TryConvertType(strCompare, out objSet))
                    {
                        rowNew[colDest] = objSet;
                    }
                    else
                    {
                        rowNew[colDest] = strCompare;
                    }
                }
            }

            tblDest.Rows.Add(rowNew);
        }

        private void CheckColumnCount(List<string> astrFields, Table tblDest)
        {
            // Example: two mappings, two columns and a four-field record. This adds mapping 2 with
            // "Column 03" and mapping 3 with "Column 04", because the name uses the mapping count
            // after each add.
            if (astrFields.Count > _lstMappings.Count)
            {
                try
                {
                    tblDest.Columns.BeginEdit();

                    while (_lstMappings.Count < astrFields.Count)
                    {
                        _lstMappings.Add(tblDest.Columns.Count);
                        tblDest.Columns.Add(
                            string.Format("Column {0:00}", _lstMappings.Count));
                    }
                }
                finally
                {
                    tblDest.Columns.EndEdit();
                }
            }
        }
    }
}
