/*
 * Static long-running table edits, each driven through an IMonitor that gets a task name and size
 * and a progress message template before the work starts. Each operation takes a parameter struct,
 * loops over rows or cells while the monitor's IsExecuting stays true, and reports through
 * UpdateProgress. Row and column deletions are collected during a full scan and applied only if
 * the monitor is still executing afterwards, so a stopped scan leaves the table untouched.
 * Column-list changes are wrapped in BeginEdit/EndEdit pairs inside finally blocks, so EndEdit
 * runs even when the change throws.
 */
using WelmeLio.Core.Architecture.Threading.Background;
using WelmeLio.Core.DynamicTable.CellOperation;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.DynamicTable.ReportSource.RowManipulation;
using WelmeLio.Core.DynamicTable.ReportSource.Views;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.RuleEngine.RuleProcessors;
using WelmeLio.Core.Text.Parsing.Splitter.Interface;
using WelmeLio.Core.Text.Helper;
using System;
using System.Collections.Generic;
using System.Text;

namespace WelmeLio.Core.DynamicTable.Extensions
{
	public static class AsynchronousOperations
	{
		#region CellRuleOpParams
		public struct CellRuleOperationParams
		{
			public IReportSource Target;
			public ICellIterator CellIterator;
			public Text.RuleEngine.RuleProcessors.Processor_Base Processor;
		}
		#endregion // CellRuleOpParams
		#region CellRuleOp
		/// <summary>
		/// Walks every cell the iterator covers and runs its formatted text through the rule
		/// processor. The context is moved to the running cell counter before each call, so the
		/// processor sees a zero-based position that follows iterator order, not table coordinates.
		/// A cell is written back only when the processed text differs from the original, so
		/// unchanged cells are never touched.
		/// </summary>
		public static void CellApplyRule(IMonitor monitor, CellRuleOperationParams paramsCellOp)
		{
			int index = 0;
			string cellValue, checkValue;
			ProcessorContext context = new ProcessorContext();

			monitor.Initialise(paramsCellOp.Processor.Name, paramsCellOp.CellIterator.Bounds.Size);
			monitor.SetMessageTemplate("Scanning cell <%TaskPosition%> of <%TaskSize%>");

			paramsCellOp.CellIterator.MoveFirst();
			while (paramsCellOp.CellIterator.IsValid() && monitor.IsExecuting())
			{
				context.MoveTo(index);
				cellValue = paramsCellOp.CellIterator.FormatedValue;
				checkValue = paramsCellOp.Processor.ProcessString(context, cellValue);
				if (cellValue != checkValue)
				{
					paramsCellOp.Target.SetTextValue(paramsCellOp.CellIterator.Position, checkValue);
				}

				index++;
				monitor.UpdateProgress(index + 1);
				paramsCellOp.CellIterator.MoveNext();
			}
		}
		#endregion // CellRuleOp

		#region DeleteColSetParam
		public struct ColumnsDeleteParams
		{
			public View View;
			public int ColumnsDeleted;
		}
		#endregion // DeleteColSetParam
		#region DeleteColOp
		/// <summary>
		/// Works in two passes. The first pass records every view column holding at least one value
		/// that is neither empty nor whitespace in any row. The second pass removes from the
		/// source's column list each column that was not recorded.
		/// </summary>
		public static void ColumnsDeleteEmpty(IMonitor monitor, ColumnsDeleteParams paramsRemove)
		{
			int index = 0;
			Row rowCur;
			// Collects columns seen with content; a HashSet keeps each column once however many
			// rows fill it.
			HashSet<Column> columnValues = new HashSet<Column>();
			monitor.Initialise("Remove Empty Columns", paramsRemove.View.Rows.Count);
			monitor.SetMessageTemplate("Scanning row <%TaskPosition%> of <%TaskSize%>");
			paramsRemove.ColumnsDeleted = 0;
			while (index < paramsRemove.View.Rows.Count && monitor.IsExecuting())
			{
				rowCur = paramsRemove.View.Rows[index];
				foreach (Column column in paramsRemove.View.Columns)
				{
					if (!rowCur[column].IsEmptyOrWhiteSpace())
						columnValues.Add(column);
				}
				index++;
				monitor.UpdateProgress(index + 1);
			}
			if (monitor.IsExecuting())
			{
				try
				{
					int i = 0;
					paramsRemove.View.Source.Columns.BeginEdit();
					// i advances only when a column is kept, because RemoveAt shifts later columns
					// down into slot i. For columns A, B, C with B empty: A is kept and i becomes
					// 1, B is removed, C drops to slot 1, and C is kept.
					while (i < paramsRemove.View.Source.Columns.Count)
					{
						if (columnValues.Contains(paramsRemove.View.Source.Columns[i]))
							++i;
						else
						{
							paramsRemove.View.Source.Columns.RemoveAt(i);
							paramsRemove.ColumnsDeleted++;
						}
					}
				}
				finally
				{
					paramsRemove.View.Source.Columns.EndEdit();
				}
				monitor.SetMessageTemplate(paramsRemove.ColumnsDeleted.ToString() + " columns removed");
			}
		}
		#endregion // DeleteColOp

		#region DeleteRowSetParam
		public struct RowsDeleteParams
		{
			public View View;
			public Column[] Columns;
			public bool MatchCase;
			public int RowsDeleted;
		}
		#endregion // DeleteRowSetParam
		#region DeleteEmptyRowsOp
		/// <summary>
		/// Marks each row whose chosen columns are all empty, as judged by RowAccessor, then
		/// removes the marked rows in one RemoveBlock call. Removal waits until the scan ends, so
		/// row indices stay stable while scanning.
		/// </summary>
		public static void RowsDeleteEmpty(IMonitor monitor, RowsDeleteParams paramsRemove)
		{
			int index = 0;
			RowAccessor accessor;
			Row rowCur;
			List<Row> rowsToDelete = new List<Row>();
			// Case matching is passed as false here, since MatchCase does not matter for an
			// emptiness test.
			accessor = new RowAccessor(paramsRemove.Columns,false);
			monitor.Initialise("Remove Empty Rows", paramsRemove.View.Rows.Count);
			monitor.SetMessageTemplate("Scanning row <%TaskPosition%> of <%TaskSize%>");
			paramsRemove.RowsDeleted = 0;
			while (index < paramsRemove.View.Rows.Count && monitor.IsExecuting())
			{
				rowCur = paramsRemove.View.Rows[index];
				if (accessor.IsRowEmpty(rowCur))
				{
					rowsToDelete.Add(rowCur);
					paramsRemove.RowsDeleted++;
				}
				index++;
				monitor.UpdateProgress(index + 1);
			}
			if (monitor.IsExecuting())
			{
				paramsRemove.View.Rows.RemoveBlock(rowsToDelete);
				monitor.SetMessageTemplate(paramsRemove.RowsDeleted.ToString() + " rows removed");
			}
		}
		#endregion // DeleteEmptyRowsOp

		#region DeleteRowDuplicateOp
		/// <summary>
		/// Keeps the first row for each distinct key built from the chosen columns and marks every
		/// later row with the same key for deletion. With MatchCase false, keys differing only in
		/// letter case count as equal. For keys x, y, x, only the third row is removed.
		/// </summary>
		public static void RowsDeleteDuplicate(IMonitor monitor, RowsDeleteParams paramsRemove)
		{
			int index = 0;
			RowAccessor accessor;
			// Holds the keys of rows already kept; Contains on a later row with an equal
			// RowCompRef marks that row as a duplicate.
			HashSet<RowCompRef> keyList = new HashSet<RowCompRef>();
			RowCompRef keyRow;
			Row rowCur;
			List<Row> deleteList = new List<Row>();
			accessor = new RowAccessor(paramsRemove.Columns, paramsRemove.MatchCase);
			monitor.Initialise("Remove Duplicate Rows", paramsRemove.View.Rows.Count);
			monitor.SetMessageTemplate("Scanning row <%TaskPosition%> of <%TaskSize%>");
			paramsRemove.RowsDeleted = 0;
			while (index < paramsRemove.View.Rows.Count && monitor.IsExecuting())
			{
				rowCur = paramsRemove.View.Rows[index];
				keyRow = new RowCompRef(accessor, rowCur);
				if (keyList.Contains(keyRow))
				{
					deleteList.Add(rowCur);
					paramsRemove.RowsDeleted++;
				}
				else
				{
					keyList.Add(keyRow);
				}
				index++;
				monitor.UpdateProgress(index + 1);
			}
			if (monitor.IsExecuting())
			{
				paramsRemove.View.Rows.RemoveBlock(deleteList);
				monitor.SetMessageTemplate(paramsRemove.RowsDeleted.ToString() + " rows removed");
			}
		}
		#endregion // DeleteRowDuplicateOp

		#region RowsSplitParams
		public struct RowsSplitParams
		{
			public View View;
			public int StartRow;
			public int EndRow;
			public Column SplitColumn;
			public ISplitterToken SplitOn;
			public bool CopyNew;
			public int RowsSplit;
		}
		#endregion // RowsSplitParams

		#region RowsSplitOp
		/// <summary>
		/// Splits the split column's display text of each row in StartRow..EndRow into pieces. The
		/// first piece stays in the original row, and each further piece gets a new row inserted
		/// directly below it. When CopyNew is set, the new rows also copy every other column from
		/// the source row.
		/// </summary>
		public static void RowsSplit(IMonitor monitor, RowsSplitParams paramsSplit)
		{
			int count = 0;
			List<Column> copyColumns = new List<Column>();
			Row rowCopy;
			List<string> splitList = new List<string>();
			monitor.Initialise("Row Split", paramsSplit.EndRow - paramsSplit.StartRow + 1);
			monitor.SetMessageTemplate("Splitting row <%TaskPosition%> of <%TaskSize%>");
			paramsSplit.RowsSplit = 0;
			// The split column is left out of the copy list because each row's split-column value
			// is set from its piece right after creation.
			copyColumns.AddRange(paramsSplit.View.Source.Columns);
			copyColumns.Remove(paramsSplit.SplitColumn);
			for (int i = paramsSplit.StartRow; i <= paramsSplit.EndRow && monitor.IsExecuting(); i++)
			{
				Row sourceRow = paramsSplit.View.Rows[i];
				// Rows for which CleanSplit returns false are left unchanged and are not counted
				// in RowsSplit.
				if (paramsSplit.SplitColumn.FormatValueForDisplay(sourceRow[paramsSplit.SplitColumn]).CleanSplit(paramsSplit.SplitOn, splitList))
				{
					int splitIndex = 0;
					foreach (string newValue in splitList)
					{
						if (splitIndex > 0)
						{
							rowCopy = paramsSplit.View.Source.CreateRow();
							if (paramsSplit.CopyNew)
							{
								foreach (Column column in copyColumns)
								{
									rowCopy[column] = sourceRow[column];
								}
							}
							// Inserting at i + splitIndex places each new row right after the rows
							// already produced from this source row, so the pieces keep their
							// order.
							paramsSplit.View.Rows.Insert(i + splitIndex, rowCopy);
						}
						else
						{
							rowCopy = sourceRow;
						}
						rowCopy[paramsSplit.SplitColumn] = newValue;
						splitIndex++;
					}
					// Skips past the inserted rows and extends EndRow by the same amount, so the
					// range still ends at the same source row. For a row at 3 split into three
					// pieces, the new rows land at 4 and 5, i becomes 5 and then 6 after the
					// increment, and EndRow grows by 2.
					i = i + splitIndex - 1;
					paramsSplit.EndRow = paramsSplit.EndRow + splitIndex - 1;
					paramsSplit.RowsSplit++;
				}
				// count tracks source rows handled, so progress stays within the initial range
				// size even though i jumps past inserted rows.
				monitor.UpdateProgress(count + 1);
				count++;
			}
			if (monitor.IsExecuting())
			{
				monitor.SetMessageTemplate(paramsSplit.RowsSplit.ToString() + " rows split");
			}
		}
		#endregion // RowsSplitOp

		#region RowsMergeParams
		public struct RowsMergeParams
		{
			public View View;
			public int StartRow;
			public int EndRow;
			public Column[] KeyColumns;
			public bool MatchCase;
			public string Separator;
			public int RowsMerged;
		}
		#endregion // RowsMergeParams

		#region RowsMergeOp
		/// <summary>
		/// Groups rows in StartRow..EndRow by their key-column values, collecting each other
		/// column's distinct values per group in a scratch CellBlock. All scanned rows are then
		/// removed, and one row per group is inserted at StartRow in order of each key's first
		/// appearance.
		/// </summary>
		public static void RowsMerge(IMonitor monitor, RowsMergeParams paramsMerge)
		{
			int index = 0;
			List<Column> copyColumns = new List<Column>();
			RowAccessor accessor = new RowAccessor(paramsMerge.KeyColumns, paramsMerge.MatchCase);
			RowCompRef rowKey;
			Dictionary<RowCompRef, int> keyList = new Dictionary<RowCompRef, int>();
			// Scratch table with the source's column set; each row holds one group, and keyList
			// maps a group key to its row index here.
			CellBlock mergedView = new CellBlock();
			int keyIndex = 0;
			List<Row> deleteList = new List<Row>();
			Row rowCur, rowTarget;
			object cellTarget;
			List<string> mergeList;
			StringBuilder sb;
			object cellCur;
			string cellText;
			char[] delimiterTrim = new char[] { ' ', '\t' };
			monitor.Initialise("Merge Rows", paramsMerge.EndRow - paramsMerge.StartRow + 1);
			monitor.SetMessageTemplate("Scanning row <%TaskPosition%> of <%TaskSize%>");
			paramsMerge.RowsMerged = 0;
			copyColumns.AddRange(paramsMerge.View.Source.Columns);
			// Non-key columns are the ones whose values get merged; key columns are copied once
			// when a group is created.
			copyColumns.RemoveAll(item => Array.IndexOf(paramsMerge.KeyColumns, item) != -1);
			try
			{
				mergedView.Columns.BeginEdit();
				mergedView.Columns.SetFrom(paramsMerge.View.Source.Columns);
			}
			finally
			{
				mergedView.Columns.EndEdit();
			}
			for (index = paramsMerge.StartRow; index <= paramsMerge.EndRow && monitor.IsExecuting(); index++)
			{
				rowCur = paramsMerge.View.Rows[index];
				rowKey = new RowCompRef(accessor, rowCur);
				// Every scanned row is queued for deletion, including the first row of each group,
				// because groups are re-inserted as fresh rows.
				deleteList.Add(rowCur);
				if (!keyList.TryGetValue(rowKey,out keyIndex))
				{
					rowTarget = mergedView.CreateRow();
					foreach (Column column in paramsMerge.KeyColumns)
					{
						rowTarget[column] = rowCur[column];
					}
					keyIndex = mergedView.Rows.Add(rowTarget);
					keyList.Add(rowKey, keyIndex);
				}
				else
				{
					rowTarget = mergedView.Rows[keyIndex];
				}
				foreach (Column column in copyColumns)
				{
					// Null values add nothing. The first non-null value is stored as the raw
					// object, so a group with only one value keeps its original type.
					cellCur = rowCur[column]; 
					if (cellCur == null)
						continue;
					cellTarget = rowTarget[column];
					if (cellTarget == null)
					{
						rowTarget[column] = cellCur;
						continue;
					}
					// Later values are compared as display text with spaces and tabs trimmed from
					// both ends; text that is empty after trimming is ignored.
					cellText = column.FormatValueForDisplay(cellCur).Trim(delimiterTrim);
					if (cellText.Length <= 0)
						continue;
					// On the second distinct value the cell becomes a List<string>, seeded with
					// the first value's trimmed display text. After that, each new text is added
					// only if it is not already present, using case-sensitive string comparison
					// and keeping first-seen order.
					mergeList = cellTarget as List<string>;
					if (mergeList == null)
					{
						mergeList = new List<string>();
						mergeList.Add(column.FormatValueForDisplay(cellTarget).Trim(delimiterTrim));
						rowTarget[column] = mergeList;
					}
					if (!mergeList.Contains(cellText))
						mergeList.Add(cellText);
				}
				monitor.UpdateProgress(index + 1);
			}
			if (monitor.IsExecuting())
			{
				index = 0;
				monitor.Initialise("Merge Rows", mergedView.Rows.Count);
				monitor.SetMessageTemplate("Adding merged row <%TaskPosition%> of <%TaskSize%>");
				monitor.UpdateProgress(index);
				// Counts rows eliminated by merging. For rows (K=1,V=a), (K=2,V=b), (K=1,V=c),
				// three rows are scanned into two groups, so RowsMerged is 1 and the rows inserted
				// are K=1 with a and c joined by Separator, and K=2 with b.
				paramsMerge.RowsMerged = deleteList.Count - mergedView.Rows.Count;
				paramsMerge.View.Rows.RemoveBlock(deleteList);
				sb = new StringBuilder();
				foreach (Row row in mergedView.Rows)
				{
					rowTarget = paramsMerge.View.Source.CreateRow();
					foreach (Column column in paramsMerge.View.Source.Columns)
					{
						cellCur = row[column];
						mergeList = cellCur as List<string>;
						if (mergeList != null)
						{
							// Lists are collapsed into one string through the builder's Append
							// overload taking Separator; resetting Length to 0 lets one builder
							// serve every cell.
							sb.Append(mergeList, paramsMerge.Separator);
							cellCur = sb.ToString();
							sb.Length = 0;
						}
						rowTarget[column] = cellCur;
					}
					// Inserting at StartRow plus the running index puts the groups back in the
					// vacated range in first-appearance order.
					paramsMerge.View.Rows.Insert(paramsMerge.StartRow + index, rowTarget);
					monitor.UpdateProgress(index + 1);
					index++;
					if (!monitor.IsExecuting())
						break;
				}
				monitor.SetMessageTemplate(paramsMerge.RowsMerged.ToString() + " rows merged");
			}
		}
		#endregion // RowsMergeOp

		#region ColumnSplitParams
		public struct ColumnSplitParams
		{
			public View View;
			public Column SplitColumn;
			public ISplitterToken SplitOn;
			public bool SkipEmpty;
			public Column[] TargetColumns;
		}
		#endregion // ColumnSplitParams
		#region ColumnsSplitOp
		/// <summary>
		/// Distributes the pieces of the split column's display text across TargetColumns for every
		/// view row. Any null entry in TargetColumns is first replaced by a newly inserted column.
		/// </summary>
		public static void ColumnSplit(IMonitor monitor, ColumnSplitParams paramsSplit)
		{
			int columnIndex;
			int splitCount;
			int splitIndex;
			// Index of the last target column, which receives every piece beyond the earlier
			// targets.
			int splitLast = paramsSplit.TargetColumns.Length - 1;
			StringBuilder sbTmp;
			sbTmp = new StringBuilder();
			try
			{
				paramsSplit.View.Source.Columns.BeginEdit();
				columnIndex = paramsSplit.View.Source.Columns.IndexOf(paramsSplit.SplitColumn);
				for (int i = 0; i < paramsSplit.TargetColumns.Length; i++)
				{
					if (paramsSplit.TargetColumns[i] != null)
						continue;
					// Each created column goes one slot after the previous one, so new columns
					// appear in order right after the split column. Because the array is written
					// in place, it holds the created columns afterwards.
					columnIndex++;
					paramsSplit.TargetColumns[i] = paramsSplit.View.Source.Columns.InsertNextName(columnIndex,"New Split Column");
				}
			}
			finally
			{
				paramsSplit.View.Source.Columns.EndEdit();
			}
			monitor.Initialise("Column Split", paramsSplit.View.Rows.Count);
			monitor.SetMessageTemplate("Splitting row <%TaskPosition%> of <%TaskSize%>");
			for (int i = 0; i < paramsSplit.View.Rows.Count && monitor.IsExecuting(); i++)
			{
				columnIndex = 0;
				splitIndex = 0;
				sbTmp.Length = 0;
				foreach (string valueSplit in paramsSplit.SplitOn.Split(paramsSplit.View.GetFormatedValue(i, paramsSplit.SplitColumn)))
				{
					// When SkipEmpty is set, empty pieces are dropped and do not take up a target
					// column.
					if (!string.IsNullOrEmpty(valueSplit) || !paramsSplit.SkipEmpty)
					{
						// With three targets (splitLast = 2) and pieces a, b, c, d, target 0 gets
						// a and target 1 gets b. Then c and d are rejoined with SplitOn.LastToken
						// into target 2.
						if (splitIndex < splitLast)
						{
							paramsSplit.View.SetTextValue(i, paramsSplit.TargetColumns[splitIndex], valueSplit);
							splitIndex++;
						}
						else
						{
							if (sbTmp.Length > 0)
								sbTmp.Append(paramsSplit.SplitOn.LastToken);
							sbTmp.Append(valueSplit);
						}
					}
					columnIndex++;
				}
				// The last target is written on every row, with an empty string when there are no
				// leftover pieces, so stale values there are overwritten.
				paramsSplit.View.SetTextValue(i, paramsSplit.TargetColumns[splitLast], sbTmp.ToString());
				monitor.UpdateProgress(i + 1);
			}
		}
		#endregion // ColumnsSplitOp
		#region ColumnsMergeParams
		public struct ColumnMergeParams
		{
			public View View;
			public Column[] SourceColumns;
			public bool DeleteSource;
			public string Separator;
			public Column TargetColumn;
		}
		#endregion // ColumnMergeParams
		#region ColumnsMergeOp
		/// <summary>
		/// Joins the non-empty values of SourceColumns, taken in array order, into TargetColumn on
		/// every view row, and can also delete the sources. A target column is created when none is
		/// given.
		/// </summary>
		public static void ColumnsMerge(IMonitor monitor, ColumnMergeParams paramsMerge)
		{
			int columnIndex;
			Column column;
			StringBuilder sb;
			string textTrimmed;
			char[] delimiterTrim = new char[] { ' ', '\t' };
			if (paramsMerge.TargetColumn == null)
			{
				try
				{
					paramsMerge.View.Source.Columns.BeginEdit();
					paramsMerge.TargetColumn = paramsMerge.View.Source.Columns.AddNextName("New Merge Column");
				}
				finally
				{
					paramsMerge.View.Source.Columns.EndEdit();
				}
			}
			monitor.Initialise("Column Merge", paramsMerge.View.Rows.Count);
			monitor.SetMessageTemplate("Merging row <%TaskPosition%> of <%TaskSize%>");
			for (int i = 0; i < paramsMerge.View.Rows.Count && monitor.IsExecuting(); i++)
			{
				columnIndex = 0;
				sb = new StringBuilder();
				// A source is read before its value may be deleted within the same step, so
				// deleting sources does not lose text. When the target is itself one of the
				// sources, its old value is joined in first and then overwritten by the result.
				for (;columnIndex < paramsMerge.SourceColumns.Length; columnIndex++)
				{
					column = paramsMerge.SourceColumns[columnIndex];
					if (!paramsMerge.View.IsValueEmpty(i, column))
					{
						// Values are trimmed of spaces and tabs, and Separator is added only
						// between appended pieces. Sources holding a, nothing, and " c" give "a" +
						// Separator + "c", with no doubled separator.
						textTrimmed = paramsMerge.View.GetFormatedValue(i, column).Trim(delimiterTrim);
						if (sb.Length > 0)
							sb.Append(paramsMerge.Separator);
						sb.Append(textTrimmed);
					}
					if (paramsMerge.DeleteSource && object.Equals(column, paramsMerge.TargetColumn) == false)
						paramsMerge.View.DeleteValue(i, column);
				}
				paramsMerge.View.SetTextValue(i, paramsMerge.TargetColumn, sb.ToString());
				monitor.UpdateProgress(i + 1);
			}
			// Columns are removed only after every row is merged and only when the monitor has not
			// stopped the operation. The target column is kept even if it is listed among the
			// sources.
			if (paramsMerge.DeleteSource && monitor.IsExecuting())
			{
				try
				{
					paramsMerge.View.Source.Columns.BeginEdit();
					columnIndex = 0;
					sb = new StringBuilder();
					for (; columnIndex < paramsMerge.SourceColumns.Length; columnIndex++)
					{
						column = paramsMerge.SourceColumns[columnIndex];
						if (object.Equals(column, paramsMerge.TargetColumn) == false)
							paramsMerge.View.Source.Columns.Remove(column);
					}
				}
				finally
				{
					paramsMerge.View.Source.Columns.EndEdit();
				}
			}
		}
		#endregion // ColumnsMergeOp

		#region FillLookupParams
		public struct FillLookupParams
		{
			public View View;
			public int StartRow;
			public int EndRow;
			public Column KeyColumn;
			public Column FillColumn;
			public Dictionary<object, object> LookupList;
			public object MissingValue;
		}
		#endregion // FillLookupParams
		#region FillLookupOp
		/// <summary>
		/// Sets FillColumn on each row in StartRow..EndRow by looking up the row's raw KeyColumn
		/// value in LookupList.
		/// </summary>
		public static void FillLookup(IMonitor monitor, FillLookupParams paramsFillLookup)
		{
			object keyValue, fillValue;
			bool lookupResult;
			int count = paramsFillLookup.EndRow - paramsFillLookup.StartRow + 1;
			monitor.Initialise("Fill Lookup", count);
			monitor.SetMessageTemplate("Filling row <%TaskPosition%> of <%TaskSize%>");
			for (int dataIndex = paramsFillLookup.StartRow; dataIndex <= paramsFillLookup.EndRow && monitor.IsExecuting(); dataIndex++)
			{
				fillValue = null;
				lookupResult = false;
				// Empty key cells skip the lookup and are treated as misses.
				if (!paramsFillLookup.View.IsValueEmpty(dataIndex, paramsFillLookup.KeyColumn))
				{
					keyValue = paramsFillLookup.View.GetValue(dataIndex, paramsFillLookup.KeyColumn);
					lookupResult = paramsFillLookup.LookupList.TryGetValue(keyValue, out fillValue);
				}
				if (!lookupResult)
				{
					fillValue = paramsFillLookup.MissingValue;
				}
				// A cell is written when the lookup hit, even if the stored value is null, or when
				// MissingValue is non-null. A null MissingValue therefore leaves unmatched rows
				// unchanged.
				if (lookupResult || fillValue != null)
				{
					paramsFillLookup.View.SetValue(dataIndex, paramsFillLookup.FillColumn, fillValue);
				}
				monitor.UpdateProgress(dataIndex + 1);
			}
		}
		#endregion // FillLookupOp

		#region ReplaceLookupParams
		public struct ReplaceLookupParams
		{
			public IReportSource Target;
			public ICellIterator CellIterator;
			public Dictionary<string,string> LookupList;
			public bool MatchCase;
			public bool MatchWholeWord;
		}
		#endregion // ReplaceLookupParams
		#region ReplaceLookupOp
		/// <summary>
		/// Rewrites every cell the iterator covers by applying each lookup pair as a regular
		/// expression replacement. Each pattern is built by TextSearch with the case and whole-word
		/// settings.
		/// </summary>
		public static void ReplaceLookup(IMonitor monitor, ReplaceLookupParams paramsReplaceLookup)
		{
			int index = 0;
			string cellValue, checkValue;
			ProcessorContext context = new ProcessorContext();
			int cellCount = paramsReplaceLookup.CellIterator.Bounds.Size;
			TextSearch search = new TextSearch();
			List<KeyValuePair<System.Text.RegularExpressions.Regex,string>> list = new List<KeyValuePair<System.Text.RegularExpressions.Regex,string>>();

			search.MatchCase = paramsReplaceLookup.MatchCase;
			search.WholeWordOnly = paramsReplaceLookup.MatchWholeWord;
			// Patterns are built once before the scan rather than per cell. Each value is a Regex
			// replacement string, so "$" sequences in it are treated as substitutions.
			foreach (KeyValuePair<string,string> pair in paramsReplaceLookup.LookupList)
			{
				list.Add(new KeyValuePair<System.Text.RegularExpressions.Regex,string>(search.GetSearchRegex(pair.Key),pair.Value));
			}
      
			monitor.Initialise("Replace Lookup", cellCount);
			monitor.SetMessageTemplate("Replacing cell <%TaskPosition%> of <%TaskSize%>");

			paramsReplaceLookup.CellIterator.MoveFirst();
			while (paramsReplaceLookup.CellIterator.IsValid() && monitor.IsExecuting())
			{
				context.MoveTo(index);
				cellValue = paramsReplaceLookup.CellIterator.FormatedValue;
				checkValue = cellValue;
				// Replacements run one after another on the output of the previous one, in
				// dictionary enumeration order, so text produced by one pair can be matched by a
				// later pair.
				foreach (KeyValuePair<System.Text.RegularExpressions.Regex, string> pair in list)
				{
					checkValue = pair.Key.Replace(checkValue, pair.Value);
				}
				// Only cells whose text changed are written back.
				if (cellValue != checkValue)
				{
					paramsReplaceLookup.Target.SetTextValue(paramsReplaceLookup.CellIterator.Position, checkValue);
				}

				index++;
				monitor.UpdateProgress(index + 1);
				paramsReplaceLookup.CellIterator.MoveNext();
			}
		}
		#endregion // ReplaceLookupOp

		#region FillProcessParams
		public struct FillProcessParams
		{
			public View View;
			public int StartRow;
			public int EndRow;
			public IRowProcessor Processor;
			public Column FillColumn;
		}
		#endregion // FillProcessParams
		#region FillProcessOp
		/// <summary>
		/// Computes FillColumn for each row in StartRow..EndRow through an IRowProcessor. The
		/// processor is initialised with the view and range before any row and finalised after the
		/// loop.
		/// </summary>
		public static void FillProcess(IMonitor monitor, FillProcessParams paramsFillProcess)
		{
			object fillValue;
			int count = paramsFillProcess.EndRow - paramsFillProcess.StartRow + 1;
			monitor.Initialise("Fill Process", count);
			monitor.SetMessageTemplate("Filling row <%TaskPosition%> of <%TaskSize%>");
			paramsFillProcess.Processor.Initialise(paramsFillProcess.View, paramsFillProcess.StartRow, paramsFillProcess.EndRow);
			for (int dataIndex = paramsFillProcess.StartRow; dataIndex <= paramsFillProcess.EndRow && monitor.IsExecuting(); dataIndex++)
			{
				fillValue = paramsFillProcess.Processor.ProcessRow(paramsFillProcess.View, paramsFillProcess.View.Rows[dataIndex]);
				// A null result leaves that row's cell unchanged.
				if (fillValue != null)
				{
					paramsFillProcess.View.SetValue(dataIndex, paramsFillProcess.FillColumn, fillValue);
				}
				monitor.UpdateProgress(dataIndex + 1);
			}
			// Finalise runs once the loop ends, including when the monitor stops it early.
			paramsFillProcess.Processor.Finalise(paramsFillProcess.View);
		}
		#endregion // FillProcessOp
	}
}
