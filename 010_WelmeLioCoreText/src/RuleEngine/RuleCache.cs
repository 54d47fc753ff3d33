/*
 * Keeps one rule instance per concrete rule type and loads it on first request from a JSON file
 * named after the type under the root directory. If the file is missing or unreadable, a default
 * instance is created instead. Each cached rule gets this cache as its owner through SetOwner. The
 * cache's IRuleContainer.RuleHasChanged raises RuleChanged. SaveAll writes cached rules back to
 * their files. ClearCache detaches and drops them, so the next GetRule reads from disk again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WelmeLio.Core.Serialization;
using WelmeLio.Core.Text.RuleEngine.Interfaces;
using WelmeLio.Core.Text.RuleEngine.Rules;

namespace WelmeLio.Core.Text.RuleEngine
{
    public class RuleCache : IRuleContainer
    {
        private event EventHandler _eventRuleChanged;
        readonly private string _strRootDirectory = string.Empty;
        /// <summary>
        /// Keyed by the rule's concrete runtime type, so each type has at most one cached instance.
        /// </summary>
        readonly private Dictionary<Type, Rule_Base> _dictRules = new Dictionary<Type, Rule_Base>();

        public RuleCache(string strRootDirectory)
        {
            _strRootDirectory = strRootDirectory;
        }

        public string RootDirectory
        {
            get { return _strRootDirectory; }
        }

        ///<summary>Can be used to force a notification</summary>
        public event EventHandler RuleChanged
        {
            add
            {
                _eventRuleChanged += value;
            }
            remove
            {
                _eventRuleChanged -= value;
            }
        }

        /// <summary>
        /// Raises with this cache as sender and EventArgs.Empty, and does nothing when there are no
        /// subscribers.
        /// </summary>
        protected internal void OnRuleChanged()
        {
            if (_eventRuleChanged != null)
            {
                _eventRuleChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The argument is used only for its runtime type, so the result is whatever instance is
        /// cached or loaded for that type.
        /// </summary>
        public Rule_Base GetRule(Rule_Base rbRule)
        {
            return GetRule(rbRule.GetType(), false);
        }

        public Rule_Base GetRule(Type typeRule)
        {
            return GetRule(typeRule, false);
        }

        /// <summary>
        /// With bForceCreate, a fresh default instance replaces any cached one and the file is
        /// ignored. Because it is stored first, the TryGetValue below then hits and skips loading.
        /// </summary>
        public Rule_Base GetRule(Type typeRule, bool bForceCreate)
        {
            Rule_Base rbRule = null;

            if (bForceCreate)
            {
                // typeRule must derive from Rule_Base and have a public parameterless constructor,
                // or this call or the cast throws.
                rbRule = (Rule_Base)Activator.CreateInstance(typeRule);
                rbRule.SetOwner(this);
                _dictRules[typeRule] = rbRule;
            }

            if (!_dictRules.TryGetValue(typeRule, out rbRule))
            {
                // Null here means the file was absent or could not be deserialized.
                rbRule = LoadRule(typeRule);

                if (rbRule == null)
                {
                    rbRule = (Rule_Base)Activator.CreateInstance(typeRule);
                }

                // The owner is set before caching, so the instance reports changes from the moment
                // it is returned.
                rbRule.SetOwner(this);
                _dictRules[typeRule] = rbRule;
            }

            return rbRule;
        }

        /// <summary>
        /// Only rules requested since the last ClearCache are written; rule types never loaded keep
        /// their existing files.
        /// </summary>
        public void SaveAll()
        {
            foreach (KeyValuePair<Type, Rule_Base> kvp in _dictRules)
            {
                SaveRule(kvp.Value);
            }
        }

        public void ClearCache()
        {
            foreach (KeyValuePair<Type, Rule_Base> kvp in _dictRules)
            {
                // Detaching first stops discarded instances from raising RuleChanged on this cache
                // later.
                kvp.Value.SetOwner(null);
            }

            _dictRules.Clear();
        }

        /// <summary>
        /// Any failure, including a missing file, returns null; the catch deletes the file so a
        /// corrupt one is gone before the next save.
        /// </summary>
        private Rule_Base LoadRule(Type typeRule)
        {
            string strFileName;
            Rule_Base rbRule = null;

            strFileName = MakeFileName(typeRule);

            try
            {
                using (TextReader trRuleFile = new StreamReader(strFileName, Encoding.UTF8, true))
                {
                    rbRule = (Rule_Base)JsonSerializer.DeserializeFromReader(trRuleFile, typeRule);
                }
            }
            catch (Exception)
            {
                File.Delete(strFileName);
            }

            return rbRule;
        }

        /// <summary>
        /// Overwrites the file; on any write or serialize error the file is deleted and the
        /// exception is swallowed.
        /// </summary>
        private void SaveRule(Rule_Base ruleBase)
        {
            Type typeRule = ruleBase.GetType();
            string strFileName = MakeFileName(typeRule);

            try
            {
                using (TextWriter twRuleFile = new StreamWriter(strFileName, false, Encoding.UTF8))
                {
                    JsonSerializer.SerializeToWriter(ruleBase, ruleBase.GetType(), twRuleFile);
                }
            }
            catch (Exception)
            {
                File.Delete(strFileName);
            }
        }

        /// <summary>
        /// Creates the root directory on every call, which does nothing if it exists. Example: root
        /// "rules" and Rule_ChangeCase give "rules" + separator + "Rule_ChangeCase.rule".
        /// </summary>
        private string MakeFileName(Type typeRule)
        {
            string strFileName = _strRootDirectory;

            Directory.CreateDirectory(strFileName);
            strFileName = strFileName + System.IO.Path.DirectorySeparatorChar + typeRule.Name + ".rule";

            return strFileName;
        }

        #region IRuleContainer Members

        /// <summary>
        /// The changed rule is ignored; subscribers learn only that some rule changed.
        /// </summary>
        void IRuleContainer.RuleHasChanged(Rule_Base rbRule)
        {
            OnRuleChanged();
        }

        #endregion
    }
}
