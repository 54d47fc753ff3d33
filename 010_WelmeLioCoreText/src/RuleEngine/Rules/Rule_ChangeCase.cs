/*
 * Rule holding a target case, Title by default, and notifying its owner only when NewCase really
 * changes. CreateProcessor hands this rule to Processor_ChangeCase, which applies the case change.
 */
using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
    ///<summary>A Rule to change the case of a file</summary>
    public class Rule_ChangeCase : Rule_Base
    {
        public enum CaseChange
        {
            Upper,
            Lower,
            Sentence,
            Title,
            Capitalise,
        }

        private CaseChange _ccNewCase = CaseChange.Title;

        public Rule_ChangeCase()
        {
        }

        /// <summary>
        /// Excluded from serialization because it is a fixed display name, not stored state.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public override string TypeName
        {
            get { return "Change Case"; }
        }

        ///<summary>The new case for the file</summary>
        public CaseChange NewCase
        {
            get { return _ccNewCase; }
            set
            {
                // Assigning the current value again raises no change notification.
                if (!_ccNewCase.Equals(value))
                {
                    _ccNewCase = value;
                    NotifyRuleChanged();
                }
            }
        }

        protected override Processor_Base CreateProcessor()
        {
            return new Processor_ChangeCase(this);
        }
    }
}
