/*
 * A table-name pattern with a compare mode. IsMatch tests a name against it, ignoring case in
 * every mode. Exact and any value not listed in the switch fall through to plain equality.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace DataStream.Engine.Job.Rules.SourceProfile.Shared
{
    /// <summary>
    /// Names the tables a SQL table profile reads: a name and how it is compared.
    /// </summary>
    public class TableMarker : JobRuleElement
    {
        /// <summary>
        /// The Description texts are the display names of the modes.
        /// </summary>
        public enum NameCompareType
        {
            [Description("Equals")]
            Exact,
            [Description("Starts With")]
            StartsWith,
            [Description("Ends With")]
            EndsWith,
            [Description("Contains")]
            Contains,
            [Description("Regular Expression")]
            Regex
        }

        private string _tableName = string.Empty;
        private NameCompareType _compareType = NameCompareType.Exact;

        public string TableName { get => _tableName; set => SetAndNotify(ref _tableName, value); }

        public NameCompareType CompareType { get => _compareType; set => SetAndNotify(ref _compareType, value); }

        public bool IsMatch(string tableName)
        {
            switch (CompareType)
            {
                // With an empty TableName, StartsWith, EndsWith and Contains match every table
                // name, while Exact matches only an empty one.
                case NameCompareType.StartsWith:
                    return tableName.StartsWith(TableName, StringComparison.OrdinalIgnoreCase);
                case NameCompareType.EndsWith:
                    return tableName.EndsWith(TableName, StringComparison.OrdinalIgnoreCase);
                case NameCompareType.Contains:
                    return tableName.IndexOf(TableName, StringComparison.OrdinalIgnoreCase) >= 0;
                case NameCompareType.Regex:
                    // TableName is the pattern here and is not anchored: "ord" matches both Orders
                    // and PreOrders, while "^ord" matches only the first; an invalid pattern makes
                    // Regex throw ArgumentException.
                    return System.Text.RegularExpressions.Regex.IsMatch(tableName, TableName, RegexOptions.IgnoreCase);
                default:
                    return string.Equals(tableName, TableName, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
