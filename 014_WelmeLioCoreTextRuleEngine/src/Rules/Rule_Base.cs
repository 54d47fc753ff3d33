using System.Xml.Serialization;

using WelmeLio.Core.Text.RuleEngine.RuleProcessors;
using WelmeLio.Core.Text.RuleEngine.Interfaces;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
    /// <summary>
    /// Rule_Base. Contains the options for "always" (vs. some other condition) options for rules. Also allows for enabling / disabling.
    /// </summary>
    public class Rule_Base
    {
        /// <summary>
        /// Guards the cached processor, which GetProcessor and NotifyRuleChanged can reach from
        /// different threads.
        /// </summary>
        private readonly object _objLock = new object();
        private string _strName = string.Empty;
		
		private IRuleContainer _rcOwner;
		private bool _bEnabled = true;
        private bool _bMatchOnly;

        private Processor_Base _pbProcessor = null;

        #region Properties ***************************** PROPERTIES *******************************************************

        /// <summary>
        /// Gets the parent container of this rule.
        /// </summary>
        [XmlIgnore]
        public IRuleContainer Owner
        {
            get
            {
                return _rcOwner;
            }
        }

        /// <summary>
        /// Gets the display name of the rule type.
        /// </summary>
        [XmlIgnore]
        public virtual string TypeName
        {
            get
            {
                return "Undefined";
            }
        }

        /// <summary>
        /// The name assigned to the rule.
        /// </summary>
        public string Name
        {
            get
            {
                // Fills in the default name on first read and stores it, so it becomes part of the
                // saved settings.
                if (string.IsNullOrEmpty(_strName)) // on creation
                    _strName = "New " + TypeName + " Rule";

                return _strName;
            }
            set
            {
                if (!Equals(_strName, value))
                {
                    _strName = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// When True, the rules file options are ignored - the rule is applied even if the Condition hasn't been met.
        /// </summary>
        [XmlIgnore]
        public bool MatchOnly
        {
            get
            {
                return _bMatchOnly;
            }
            set
            {
                if (!Equals(_bMatchOnly, value))
                {
                    _bMatchOnly = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>
        /// When TRUE, the rule is active (applied); When FALSE, the rule is not applied.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return _bEnabled;
            }
            set
            {
                if (!Equals(_bEnabled, value))
                {
                    _bEnabled = value;
                    NotifyRuleChanged();
                }
            }
        }

        #endregion

        #region Public Methods ***************************** PUBLIC METHODS *******************************************************

        /// <summary>
        /// Returns null for a disabled rule. Otherwise the processor is built once and reused until
        /// a property change clears it.
        /// </summary>
        public Processor_Base GetProcessor()
        {
            lock (_objLock)
            {
                if (!_bEnabled) return null;
                if (_pbProcessor == null) _pbProcessor = CreateProcessor();

                return _pbProcessor;
            }
        }

        /// <summary>
        /// The base rule has no processor, so subclasses must override this to have any effect.
        /// </summary>
        virtual protected Processor_Base CreateProcessor()
        {
            return null;
        }
        #endregion

        #region Internal Methods / Members ***************************** INTERNAL *******************************************************

        internal void SetOwner(IRuleContainer rcOwner)
        {
            _rcOwner = rcOwner;
        }


        protected internal  void NotifyRuleChanged()
        {
            lock (_objLock)
            {
                // The cached processor is dropped before the owner is notified, so any processor
                // built by an owner's handler reflects the new settings.
                _pbProcessor = null;
            }

            if (_rcOwner != null)
                _rcOwner.RuleHasChanged(this);
        }
        #endregion
    }
}
