/*
 * Builds column and row selectors for a data cleaner from a cell selection in a RecordTable and
 * adds them to the cleaner's lists. Column selectors and value filters are added anew on every
 * call, while the header and all-rows selectors are looked up first and reused. Row selectors that
 * depend on columns refer to their column selector by ID, and the Check methods fall back to the
 * all-rows selector when the target is missing or unusable.
 */
using System.Collections.Generic;
using System.Linq;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Selectors;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Selectors;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Shared;
using WelmeLio.Core.TextTable.Implementation.TableRecord;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using static DataStream.WPFGUI.WindowView.DataBuilder.WindowDataBuilderModel;

namespace DataStream.WPFGUI.WindowView.DataBuilder.Helper
{
    /// <summary>
    /// Adds to a cleaner the selectors the data builder's commands ask for, from the cells the
    /// user selected in the source table.
    /// </summary>
    public static class DataCleanerHelper
    {
        /// <summary>
        /// A new column selector for the selected columns, in the mode asked for.
        /// </summary>
        public static RuleSelectionColumn_Base CreateColumnSelector(DataCleanRules cleaner, RecordTable table, CellSelection location, ColumnSelectorMode mode)
        {
            // Selected column indexes in order; empty when the table or selection is missing or
            // empty, with columns outside the table dropped.
            List<int> indexes = SelectedColumns(table, location).ToList();
            RuleSelectionColumn_Base rule;
            switch (mode)
            {
                // Takes every column, whatever was selected.
                case ColumnSelectorMode.AllColumns:
                    rule = new RuleSelectionColumn_All { Name = "All Columns" };
                    break;
                // Example: columns 2 to 4 selected give the names of columns 2 and 4; no columns
                // give empty names.
                case ColumnSelectorMode.RangeName:
                    rule = new RuleSelectionColumn_RangeName
                    {
                        Name = "Column Range",
                        FromName = indexes.Count > 0 ? table.Columns[indexes.First()].Name : string.Empty,
                        ToName = indexes.Count > 0 ? table.Columns[indexes.Last()].Name : string.Empty
                    };
                    break;
                // An empty selection gives the range 0 to 0.
                case ColumnSelectorMode.RangeIndex:
                    rule = new RuleSelectionColumn_RangeIndex
                    {
                        Name = "Column Position Range",
                        FromIndex = indexes.Count > 0 ? indexes.First() : 0,
                        ToIndex = indexes.Count > 0 ? indexes.Last() : 0
                    };
                    break;
                case ColumnSelectorMode.ListIndex:
                    rule = new RuleSelectionColumn_ListIndex { Name = "Column Positions", ColumnIndexes = indexes };
                    break;
                // ListName and any other mode fall here, naming each selected column.
                default:
                    rule = new RuleSelectionColumn_ListName { Name = "Columns", ColumnNames = indexes.Select(index => table.Columns[index].Name).ToList() };
                    break;
            }
            // Always appended, even when an equal selector already exists.
            cleaner.ColumnSelectors.Add(rule);
            return rule;
        }

        public static RuleSelectionRow_Base CreateRowSelector_Header(DataCleanRules cleaner)
        {
            // Reuses the cleaner's first header selector if it has one.
            return FindOrAdd(cleaner, () => new RuleSelectionRow_Header { Name = "Header" });
        }

        public static RuleSelectionRow_Base CreateRowSelector_All(DataCleanRules cleaner)
        {
            return FindOrAdd(cleaner, () => new RuleSelectionRow_All { Name = "All Rows" });
        }

        /// <summary>
        /// A new selector of the rows empty (or, filled, not empty) in the selector's columns.
        /// </summary>
        public static RuleSelectionRow_Base CreateRowSelector_Empty(DataCleanRules cleaner, RuleSelectionColumn_Base columnSelector, bool filled)
        {
            // The column selector is referenced only by its ID and is not added to the cleaner
            // here; it must not be null.
            RuleSelectionRow_Empty rule = new RuleSelectionRow_Empty
            {
                Name = filled ? "Filled Rows" : "Empty Rows",
                ColumnSelectorID = columnSelector.ID,
                Filled = filled
            };
            cleaner.RowSelectors.Add(rule);
            return rule;
        }

        /// <summary>
        /// A new selector of the rows holding the selected cell's value in its column.
        /// </summary>
        public static RuleSelectionRow_Base CreateRowSelector_Filter(DataCleanRules cleaner, RecordTable table, CellSelection location, ColumnSelectorMode mode)
        {
            // Each filter adds its own new column selector too.
            RuleSelectionColumn_Base columnSelector = CreateColumnSelector(cleaner, table, location, mode);
            string value = string.Empty;
            CellRect bounds = location.Bounds;
            // The value comes from the selection's top-left cell; it stays empty when the table is
            // missing or that cell lies outside it, and a null cell also gives empty.
            if (table != null && table.Rows.IsValidIndex(bounds.TopRow) && table.Columns.IsIndexInRange(bounds.LeftColumn))
                value = table.Rows[bounds.TopRow][table.Columns[bounds.LeftColumn]] ?? string.Empty;
            // Example: the value abc gives the name Rows with 'abc'.
            RuleSelectionRow_Filter rule = new RuleSelectionRow_Filter
            {
                Name = "Rows with '" + value + "'",
                ColumnSelectorID = columnSelector.ID,
                Value = value
            };
            cleaner.RowSelectors.Add(rule);
            return rule;
        }

        /// <summary>
        /// The target row selector unless it selects the header, which rows cannot be taken from;
        /// then (or without one) the cleaner's selector of all rows.
        /// </summary>
        public static RuleSelectionRow_Base CheckRowSelector_Body(DataCleanRules cleaner, RuleSelectionRow_Base rowSelectorTarget)
        {
            // Example: a filter target is returned as it is; a header target or null gives the
            // shared all-rows selector.
            if (rowSelectorTarget != null && !(rowSelectorTarget is RuleSelectionRow_Header))
                return rowSelectorTarget;
            return CreateRowSelector_All(cleaner);
        }

        /// <summary>
        /// The target row selector, or the cleaner's selector of all rows.
        /// </summary>
        public static RuleSelectionRow_Base CheckRowSelector(DataCleanRules cleaner, RuleSelectionRow_Base rowSelectorTarget)
        {
            // Unlike the body check, a header target is kept.
            return rowSelectorTarget ?? CreateRowSelector_All(cleaner);
        }

        private static RuleSelectionRow_Base FindOrAdd<TRule>(DataCleanRules cleaner, System.Func<TRule> create) where TRule : RuleSelectionRow_Base
        {
            // OfType also matches subclasses of TRule; only the first match is used.
            RuleSelectionRow_Base rule = cleaner.RowSelectors.OfType<TRule>().FirstOrDefault();
            if (rule == null)
            {
                rule = create();
                cleaner.RowSelectors.Add(rule);
            }
            return rule;
        }

        private static IEnumerable<int> SelectedColumns(RecordTable table, CellSelection location)
        {
            if (table == null || location == null || location.IsEmpty())
                yield break;
            CellRect bounds = location.Bounds;
            // Bounds are inclusive: columns 3 to 5 on a five-column table give 3 and 4.
            for (int column = bounds.LeftColumn; column <= bounds.RightColumn; column++)
            {
                if (table.Columns.IsIndexInRange(column))
                    yield return column;
            }
        }
    }
}
