/*
 * Converts between cell blocks and delimited text, and fills a block from a view. Capture walks an
 * inclusive rectangle of the view row by row. ToText streams the block through a CSV target into a
 * string. ToCellBlock can first replace the separator through DetectDelimeters. It then parses the
 * text, sizes the columns by the widest line and, with a header, names them from the first line.
 * DetectSeparator samples the first ten non-empty lines against the shared candidate list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataApp.Shared.Engine.ExchangeEdit.Configuration;
using DataApp.Shared.Engine.ExchangeEdit.File;
using DataApp.Shared.Engine.ExchangeEdit.Interface;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.TextTable.Shared;
using WelmeLio.Core.TextTable.TableReader.TabularParser;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;

namespace DataApp.Shared.Engine.Helper
{
    /// <summary>
    /// Moves cell blocks to and from delimited text, and fills them from a view.
    /// </summary>
    public static class CellBlockExtensions
    {
        /// <summary>
        /// The order decides ties, since a later candidate must be found strictly more often to
        /// win: on lines like "a\tb,c" tab and comma both count 1, so tab is kept.
        /// </summary>
        private static readonly char[] s_separatorCandidates = { '\t', ',', ';', '|' };

        /// <summary>
        /// Copies the cells inside the iterator's bounds from the view, in the view's order.
        /// </summary>
        public static void Capture(this CellBlock cellBlock, View view, ICellIterator iterator)
        {
            // Both ends of the bounds are inclusive, and the column numbers are positions in
            // view.Columns.
            CellRect bounds = iterator.Bounds;
            cellBlock.BeginLoad();
            try
            {
                for (int row = bounds.TopRow; row <= bounds.BottomRow; row++)
                {
                    for (int column = bounds.LeftColumn; column <= bounds.RightColumn; column++)
                    {
                        cellBlock.AddCell(view, row, view.Columns[column]);
                    }
                }
            }
            finally
            {
                // Runs in finally so the block leaves its load state even when AddCell throws.
                cellBlock.EndLoad();
            }

            // Runs after EndLoad, so it works on the finished block.
            cellBlock.AlignContent(view);
        }

        public static string GetValue(this CellBlock cellBlock, int row, int column)
        {
            return cellBlock[row, column];
        }

        /// <summary>
        /// Writes the block as delimited text; a configuration that is not CSV gives the default
        /// copy format.
        /// </summary>
        public static string ToText(this CellBlock cellBlock, IConfiguration configuration)
        {
            // Null or any configuration that is not ConfigurationCSV gets the copy default: tab
            // separated, no header.
            ConfigurationCSV configCSV = configuration as ConfigurationCSV
                ?? (ConfigurationCSV)ConfigurationExtensions.CreateDefault_CopyCSV();
            StringWriter textWriter = new StringWriter();
            ITarget target = new TargetFileCSV(textWriter, configCSV);

            target.Open(cellBlock.Columns);
            for (int row = 0; row < cellBlock.Rows.Count; row++)
            {
                target.WriteRow(cellBlock.Columns, cellBlock.Rows[row]);
            }
            // Open, every row, then Close, in that order; the string is read only after Close.
            target.Close(cellBlock.Columns, true);

            return textWriter.ToString();
        }

        /// <summary>
        /// Reads delimited text into a block; null when the text holds no cells.
        /// </summary>
        public static CellBlock ToCellBlock(string text, ExchangeOptionsCSV options, IConfiguration configuration)
        {
            // Null or any configuration that is not ConfigurationCSV gets the paste default, which
            // is also tab separated with no header.
            ConfigurationCSV configCSV = configuration as ConfigurationCSV
                ?? (ConfigurationCSV)ConfigurationExtensions.CreateDefault_PasteCSV();
            options ??= ExchangeOptionsCSV.Default();
            DelimeterSet delimeters = new DelimeterSet(configCSV.Delimeters);

            if (options.AutoDetectEnabled)
                DetectDelimeters(delimeters, text, options);

            // MaxCellSize counts units of 1024 characters: 128 gives a limit of 131072.
            LineParser lineParser = new LineParser(delimeters, options.MaxCellSize * 1024);
            // Null text parses as empty, which yields no lines and a null result.
            List<List<string>> lines = lineParser.ParseLines(new StringReader(text ?? string.Empty)).Select(line => new List<string>(line)).ToList();
            if (lines.Count == 0)
                return null;

            CellBlock cellBlock = new CellBlock();
            // Columns follow the longest line: lines of 3, 5 and 2 cells give 5 columns, and
            // shorter rows leave their trailing cells unset.
            int columnCount = lines.Max(line => line.Count);
            // Every line parsed with no cells, so there is nothing to place.
            if (columnCount == 0)
                return null;

            int firstRow = 0;
            cellBlock.Columns.BeginEdit();
            for (int column = 0; column < columnCount; column++)
            {
                // Columns beyond the first line's length get an empty name even with a header.
                string name = configCSV.HasHeader && column < lines[0].Count ? lines[0][column] : string.Empty;
                cellBlock.Columns.AddNextName(name);
            }
            cellBlock.Columns.EndEdit();
            // The header line names the columns and is not read again as data.
            if (configCSV.HasHeader)
                firstRow = 1;

            for (int line = firstRow; line < lines.Count; line++)
            {
                Row row = cellBlock.CreateRow();
                cellBlock.Rows.Add(row);
                for (int column = 0; column < lines[line].Count; column++)
                {
                    row[cellBlock.Columns[column]] = lines[line][column];
                }
            }

            // Single only for exactly one data row of one column. Header text with just one line
            // gives zero rows and so Block.
            cellBlock.UpdateShape(cellBlock.Rows.Count == 1 && columnCount == 1 ? CellBlock.Shape.Single : CellBlock.Shape.Block);
            return cellBlock;
        }

        /// <summary>
        /// Sets the separator found in the text; the quotes and escape of the profile are kept
        /// only where the options say so.
        /// </summary>
        public static void DetectDelimeters(DelimeterSet delimeters, string text, ExchangeOptionsCSV options)
        {
            // The current separator is passed as the fallback, so text with no clear candidate
            // keeps it.
            delimeters.FieldSeparate = DetectSeparator(text, delimeters.FieldSeparate);
            if (!options.UseProfileOpenClose)
            {
                // Without UseProfileOpenClose, opening and closing quotes are both reset to the
                // double quote.
                delimeters.FieldOpen = '"';
                delimeters.FieldClose = '"';
            }
            if (!options.UseProfileEscape)
                delimeters.EscapeCharacter = '\0';
        }

        /// <summary>
        /// The candidate found the same number of times, and most often, on the first lines; the
        /// given separator when none is.
        /// </summary>
        private static char DetectSeparator(string text, char fallback)
        {
            // Only the first ten non-empty lines are sampled, so the later text cannot change the
            // result.
            string[] lines = (text ?? string.Empty).Lines().Where(line => line.Length > 0).Take(10).ToArray();
            if (lines.Length == 0)
                return fallback;

            char best = fallback;
            int bestCount = 0;
            foreach (char candidate in s_separatorCandidates)
            {
                int[] counts = lines.Select(line => line.Count(c => c == candidate)).ToArray();
                // A candidate must occur equally often on every sampled line and more often than
                // the best so far; a count of zero never wins. "a,b,c" then "d;e" gives comma 2
                // and 0 and semicolon 0 and 1, so the fallback stays.
                if (counts[0] > bestCount && counts.All(count => count == counts[0]))
                {
                    best = candidate;
                    bestCount = counts[0];
                }
            }

            return best;
        }
    }
}
