using System;
using System.Security.Permissions;
using System.Runtime.Serialization;
using WelmeLio.Core.Text.TextFile;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.Text.RuleEngine.RuleProcessors;
using WelmeLio.Core.Text.RuleEngine.Interfaces;

namespace WelmeLio.Core.Text.RuleEngine.Rules
{
    /// <summary>
    /// Generic rule definition - defines rules to be applied in a FileRuleContainer
    /// </summary>
    public class Rule_Base
    {
        /// <summary>
        /// Guards the cached processor so GetProcessor and NotifyRuleChanged cannot interleave a
        /// build with an invalidation.
        /// </summary>
        private readonly object _objLock = new object();

        /// <summary>The 'owner' rule container - usually the FileRuleContainer</summary>
        private IRuleContainer _rcOwner = null;
        /// <summary>The name of the rule</summary>
        private string _strName = string.Empty;
        /// <summary>Should the rule be executed or disabled (but retained)?</summary>
        private bool _bEnabled = true;
        /// <summary>Should the Rule only test files to see if it should proceed?</summary>
        private bool _bMatchOnly = false;
        /// <summary>The cached processor built from this rule</summary>
        private Processor_Base _pbProcessor = null;
        #region Properties

        /// <summary>The Rule container (Workflow) that owns this rule</summary>
        [IgnoreDataMember] public IRuleContainer Owner
        { get { return _rcOwner; } }

        /// <summary>Readable class type name</summary>
        [IgnoreDataMember] public virtual string TypeName { get { return "Undefined"; } }
        /// <summary>The name of the rule</summary>
        public string Name
        {
            get
            {
                // An empty or null name is replaced lazily with a default built from TypeName, so
                // the getter never returns an empty string.
                if (string.IsNullOrEmpty(_strName))
                    _strName = "New " + TypeName + " Rule";
                return _strName;
            }
            set
            {
                // Setters only notify on a real change, so assigning the same value keeps the
                // cached processor.
                if (!object.Equals(_strName, value))
                {
                    _strName = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>Should the Rule only test files to see if it should proceed?</summary>
        [IgnoreDataMember] public bool MatchOnly
        {
            get { return _bMatchOnly; }
            set
            {
                if (!object.Equals(_bMatchOnly, value))
                {
                    _bMatchOnly = value;
                    NotifyRuleChanged();
                }
            }
        }

        /// <summary>Should the rule be executed or disabled (but retained)?</summary>
        public bool Enabled
        {
            get => _bEnabled;
            set
            {
                if (!object.Equals(_bEnabled, value))
                {
                    _bEnabled = value;
                    NotifyRuleChanged();
                }
            }
        }
        #endregion

        /// <summary>Create a new enabled rule</summary>
        public Rule_Base() { }
      
        #region Stuff
        /// <summary>
        /// Returns null for a disabled rule; callers must treat null as "skip this rule". Otherwise
        /// the processor is built once and reused until a property changes.
        /// </summary>
        public Processor_Base GetProcessor()
        {
            lock (_objLock)
            {
                if(!_bEnabled) return null;
                if (_pbProcessor == null)
                    _pbProcessor = CreateProcessor();
                return _pbProcessor;
            }
        }

        /// <summary> Create the processor for the rule - to be implemented by each decendent
        /// of Rule_Base</summary>
        protected virtual Processor_Base CreateProcessor() { return null; }

        internal void SetOwner(IRuleContainer rcOwner) { _rcOwner = rcOwner; }

        /// <summary> notify the container that we changed our properties </summary>
        protected internal void NotifyRuleChanged()
        {
            // The cache is cleared under the lock but the owner is told outside it, so a container
            // calling back into GetProcessor from RuleHasChanged does not run while the lock is
            // held.
            lock (_objLock)
            {
                _pbProcessor = null;
            }
            if (_rcOwner != null)
                _rcOwner.RuleHasChanged(this);
        }
        #endregion

        #region Enumerations
        /// <summary> position of substitution in the string </summary>
        public enum TextAnchor
        {
            /// <summary>
            /// Shared by text-removal rules: KeepTruncate keeps the first Length chars, KeepSection
            /// keeps Length chars from Offset, and the Remove values cut Length chars at Offset
            /// counted from the front or the end.
            /// </summary>
            KeepTruncate, KeepSection, RemoveFromFront, RemoveFromEnd
        }
        #endregion
    }
}
