using System;
using System.Linq;
using System.Xml.Serialization;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Shared;

namespace DataApp.Shared.Engine.DataClean.Rules
{
    /// <summary>
    /// Base of every rule a cleaner holds. Operations find their selectors by ID.
    /// </summary>
    public abstract class CleanRule_Base
    {
        public Guid ID { get; set; } = Guid.NewGuid();

        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// The cleaner holding the rule (set when the rule is added to one of its lists).
        /// </summary>
        [XmlIgnore]
        public DataCleanRules Owner { get; internal set; }

        public abstract object CreateProcessor();

        /// <summary>
        /// The column selector the rule works on, or null.
        /// </summary>
        public virtual RuleSelectionColumn_Base GetColumnSelector() => null;

        /// <summary>
        /// The row selector the rule works on, or null.
        /// </summary>
        public virtual RuleSelectionRow_Base GetRowSelector() => null;

        protected RuleSelectionColumn_Base FindColumnSelector(Guid selectorID) => Owner?.ColumnSelectors.FirstOrDefault(rule => rule.ID == selectorID);

        protected RuleSelectionRow_Base FindRowSelector(Guid selectorID) => Owner?.RowSelectors.FirstOrDefault(rule => rule.ID == selectorID);
    }
}
