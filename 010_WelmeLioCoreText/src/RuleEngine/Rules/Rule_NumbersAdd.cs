using System;
using System.Runtime.Serialization;
using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
    public class Rule_NumbersAdd : Rule_Base
    {
        #region Private Fields

        private AddTextAction _ataAdd;
        /// <summary>
        /// Defaults give a sequence 1, 2, 3 with a minimum of one digit.
        /// </summary>
        private int _nStart = 1;
        private int _nStep = 1;
        /// <summary>
        /// Used as the minimum digit count for the number, e.g. 3 turns 7 into 007.
        /// </summary>
        private int _nZeroPadding = 1;
        private string _strTextPadding = " - ";

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for Rule_NumbersAdd
        /// </summary>
        public Rule_NumbersAdd(){ }

        #endregion

        #region Public Properties

        /// <summary>
        /// Name of the rule type
        /// </summary>
        [IgnoreDataMember]
        public override string TypeName
        {
            get { return "Add Numbers"; }
        }

        /// <summary>
        /// Starting value of the rule
        /// </summary>
        public int Start
        {
            get { return _nStart; }
            set
            {
                if (!Object.Equals(_nStart, value))
                {
                    _nStart = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// Amount to step by
        /// </summary>
        public int Step
        {
            get { return _nStep; }
            set
            {
                if (!Object.Equals(_nStep, value))
                {
                    _nStep = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// Number of digits to display
        /// </summary>
        public int ZeroPadding
        {
            get { return _nZeroPadding; }
            set
            {
                if (!Object.Equals(_nZeroPadding, value))
                {
                    _nZeroPadding = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// Padding to use when placing the number inside of other strings
        /// </summary>
        public string TextPadding
        {
            get { return _strTextPadding; }
            set
            {
                if (! Object.Equals(_strTextPadding, value))
                {
                    _strTextPadding = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// Where in the string the sequence number should be placed
        /// </summary>
        public AddTextAction Position
        {
            get
            {
                EnsureTextAction();
                return _ataAdd;
            }
            set
            {
                _ataAdd = value;
                // A null value throws here when setting Owner, so callers must pass an instance.
                _ataAdd.Owner = this;
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Creates a processor for this rule
        /// </summary>
        /// <returns></returns>
        protected override Processor_Base CreateProcessor()
        {
            return new Processor_NumbersAdd(this);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Ensures the position text action has been initialized
        /// </summary>
        private void EnsureTextAction()
        {
            if (_ataAdd == null)
            {
                _ataAdd = new AddTextAction {Owner = this};
            }
        }

        #endregion


    }
}
