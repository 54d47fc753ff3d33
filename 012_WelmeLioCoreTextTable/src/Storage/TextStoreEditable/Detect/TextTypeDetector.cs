/*
 * Infers a value type for each table column by parsing sampled cell text and counting votes. Rows
 * are fed in through DoAnalysis or AddRow. Each non-empty value is parsed against a fixed
 * candidate order, and the winning type is tallied per column ID in a shared dictionary.
 * FetchResult then drops types holding under 5% of a column's votes and resolves the rest to one
 * type with fixed precedence rules. Tallies persist across calls until Reset.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Detect
{
    public class TextTypeDetector
    {
        private readonly List<TextType> _listTypes;
        /// <summary>
        /// Keyed by Column.ID, with one ColumnEntry for each column that has had at least one
        /// non-empty value.
        /// </summary>
        private readonly Dictionary<uint, ColumnEntry> _columnAnalysies = new Dictionary<uint, ColumnEntry>();
        private readonly CultureInfo _cultureInfo;

        public TextTypeDetector(CultureInfo cultureInfo)
        {
            // A null culture falls back to the current culture, which governs how dates and
            // numbers parse.
            _cultureInfo = cultureInfo ?? CultureInfo.CurrentCulture;
            // Order matters because CheckValue takes the first type that parses; a value that
            // parses as Boolean is never tested as a number.
            _listTypes = new List<TextType>
                         {
                             TextType.Boolean,
                             TextType.DateTime,
                             TextType.Date,
                             TextType.Time,
                             TextType.Number,
                             TextType.Decimal,
                         };
        }

        public void DoAnalysis(ICellSource cellSource, int numberRows)
        {
            // Samples the first numberRows rows, or fewer when the source is shorter; a zero or
            // negative count adds nothing.
            for (int i = 0; i < cellSource.Rows.Count && i<numberRows; i++)
            {
                AddRow(cellSource, i);
            }
        }

        public void AddRow(ICellSource cellSource, int intRow)
        {
            for (int col = 0; col < cellSource.Columns.Count ; col++)
            {
                Column cell = cellSource.Columns[col];
                string strValue = cellSource.Rows[intRow][cell];
                // Null and empty cells cast no vote, so a column of blanks gets no entry and
                // HasResult stays false.
                if (!String.IsNullOrEmpty(strValue))
                {
                    AddEntry(cell, CheckValue(strValue));
                }
            }
        }

        public bool HasResult(Column column)
        {
            ColumnEntry columnEntry;
            return (_columnAnalysies.TryGetValue(column.ID, out columnEntry) && columnEntry.HasTextType());
        }

        // trims off the lower 5%
        public TextType FetchResult(Column column)
        {
            ColumnEntry columnEntry;
            if (_columnAnalysies.TryGetValue(column.ID, out columnEntry))
            {
                // Trimming removes entries from the tally for good. Later AddRow calls add onto
                // the trimmed counts, and a second fetch trims again against a smaller total.
                columnEntry.TrimLowPercentile(0.05M);
                return columnEntry.GetTextType();
            }
            // Columns that were never seen default to Text.
            return TextType.Text;
        }

        public void Reset()
        {
            _columnAnalysies.Clear();
        }

        private void AddEntry(Column column, TextType textType)
        {
            ColumnEntry columnEntry;
            if (!_columnAnalysies.TryGetValue(column.ID, out columnEntry))
            {
                columnEntry = new ColumnEntry();
                _columnAnalysies.Add(column.ID, columnEntry);
            }
            columnEntry.AddEntry(textType);
        }

        private TextType CheckValue(string textValue)
        {
            for (int intType = 0; intType < _listTypes.Count; intType++)
            {
                TextType textType = _listTypes[intType];
                object objValue;
                if (textType.TryParseValue(_cultureInfo, textValue, out objValue))
                {
                    return CheckDateTime(objValue, textType);
                }
            }

            return TextType.Text;
        }


        private TextType CheckDateTime(object value, TextType textType)
        {
            // Only a DateTime parse is refined further.
            if (textType != TextType.DateTime)
            {
                return textType;
            }
            if (!(value is DateTime))
            {
                return textType;
            }
            var dtValue = (DateTime)value;

            // A midnight time of day counts the value as a Date.
            if (dtValue.TimeOfDay == TimeSpan.Zero)
            {
                return TextType.Date;
            }

            // A value on MinValue's date carries only a time part, so it counts as Time.
            if (dtValue.Date == DateTime.MinValue)
            {
                return TextType.Time;
            }
            return textType;
        }

        private class ColumnEntry
        {
            private readonly Dictionary<TextType, int> _typeCount = new Dictionary<TextType, int>();

            internal TextType GetTextType()
            {
                if (_typeCount.Count == 0)
                {
                    return TextType.Text;
                }
                if (_typeCount.Count == 1)
                {
                    return _typeCount.First().Key;
                }
                // Free text or booleans mixed with other types give no common type.
                if (_typeCount.ContainsKey(TextType.Text) || _typeCount.ContainsKey(TextType.Boolean))
                {
                    return TextType.Text;
                }
                // Whole and decimal numbers together resolve to Decimal regardless of their
                // counts.
                if(_typeCount.Count == 2 && _typeCount.ContainsKey(TextType.Decimal) && _typeCount.ContainsKey(TextType.Number))
                {
                    return TextType.Decimal;
                }

                // Otherwise the type with the most votes wins; for example, Date 50 and DateTime
                // 10 give Date.
                var kvpMax = _typeCount.OrderByDescending(typ => typ.Value).FirstOrDefault();
                return kvpMax.Key;
            }

            internal bool HasTextType()
            {
                return _typeCount.Count > 0;
            }

            internal void AddEntry(TextType textType)
            {
                int intCount;
                if (_typeCount.TryGetValue(textType, out intCount))
                {
                    _typeCount[textType] = intCount + 1;
                    return;
                }
                _typeCount.Add(textType, 1);
            }

            internal void TrimLowPercentile(decimal percentMargin)
            {
                int rowCount = _typeCount.Sum(kvp => kvp.Value);
                // The share is the count over all votes in this column; for example, 96 Number and
                // 4 Text give 4/100 = 0.04 < 0.05, which removes Text and leaves Number. Keys are
                // copied to a list first because removing entries while enumerating the dictionary
                // would throw.
                foreach (var typ in _typeCount.Where(kvp=>(decimal)kvp.Value/rowCount < percentMargin).Select(kvp=>kvp.Key).ToList())
                {
                    _typeCount.Remove(typ);
                }
            }
        }

    }
}
