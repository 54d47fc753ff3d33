/*
 * Holds one choice of case conversion for a rule, Title by default, and builds a
 * Processor_ChangeCase from itself when Rule_Base.GetProcessor needs one after a change.
 */
using System.Xml.Serialization;

using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
    /// <summary>
    /// Rule_ChangeCase. A rule that Changes the case of the file name.
    /// </summary>
    public class Rule_ChangeCase : Rule_Base
    {
        public enum CaseChange
        {
            Upper,
            Lower,
            Sentence,
            Title,
            Capitalise
        }

        private CaseChange _ccNewCase = CaseChange.Title;

        #region Properties ***************************** PROPERTIES *******************************************************
        [XmlIgnore]
        public override string TypeName
        {
            // Feeds the default rule Name, which becomes "New Change Case Rule".
            get
            {
                return "Change Case";
            }
        }

        public CaseChange NewCase
        {
            get
            {
                return _ccNewCase;
            }
            set
            {
                // Only a real change calls NotifyRuleChanged, which drops the cached processor so
                // the next GetProcessor builds one with the new case.
                if (!Equals(_ccNewCase, value))
                {
                    _ccNewCase = value;
                    NotifyRuleChanged();
                }
            }
        }
        #endregion

        protected override Processor_Base CreateProcessor()
        {
            return new Processor_ChangeCase(this);
        }
    }
}
