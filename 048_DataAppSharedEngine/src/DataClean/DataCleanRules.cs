using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Shared;
using WelmeLio.Core.Text.Serialisation.JSON;

namespace DataApp.Shared.Engine.DataClean
{
    /// <summary>
    /// A Cleaner: row and column selectors, and the cell operations that use them (by ID).
    /// Stored as JSON.
    /// </summary>
    public class DataCleanRules
    {
        public string Name { get; set; } = string.Empty;

        public List<RuleSelectionRow_Base> RowSelectors { get; set; } = new List<RuleSelectionRow_Base>();

        public List<RuleSelectionColumn_Base> ColumnSelectors { get; set; } = new List<RuleSelectionColumn_Base>();

        public List<RuleOperationCell_Base> CellOperators { get; set; } = new List<RuleOperationCell_Base>();

        [XmlIgnore]
        public string FileName { get; set; }

        /// <summary>
        /// A Cleaner saved without a name is named after its file.
        /// </summary>
        public static DataCleanRules FromFile(string fileName)
        {
            DataCleanRules cleanRules = JSON.Decode<DataCleanRules>(File.ReadAllText(fileName, Encoding.UTF8));
            cleanRules.FileName = fileName;
            if (string.IsNullOrEmpty(cleanRules.Name))
                cleanRules.Name = Path.GetFileNameWithoutExtension(fileName);
            return cleanRules;
        }
    }
}
