using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Collections.Generic;

using WelmeLio.Core.Text.RuleEngine.Rules;
using WelmeLio.Core.Text.RuleEngine.Interfaces;
using WelmeLio.Core.Text.Serialisation.JSON;

using JsonWriter = WelmeLio.Core.Text.Serialisation.JSON.Interface.IJSONWriter;
using JsonReader = WelmeLio.Core.Text.Serialisation.JSON.Interface.IJSONIterator;

namespace WelmeLio.Core.Text.RuleEngine
{

    /// <summary>
    /// Keeps one settings instance per rule type, loaded lazily from a JSON file under the root
    /// directory and created with defaults when no file exists or the file fails to decode.
    /// </summary>
    public class RuleCache : IRuleContainer
    {
        private readonly string _strRootDirectory = string.Empty;
        private readonly Dictionary<Type, Rules.Rule_Base> _dictRules = new Dictionary<Type, Rules.Rule_Base>();

        public RuleCache(string strRootDirectory)
        {
            _strRootDirectory = strRootDirectory;

            // The custom TimeSpan converter is added to the shared JSON type table each time a
            // cache is built, so every cache registers it again.
            JSON.CustomTypes.Add(typeof(TimeSpan), SerializeTimeSpan, DeserializeTimeSpan);
        }

        #region Public Properties ***************************** PUBLIC PROPERTIES *******************************************************

        /// <summary>
        /// Gets the root storage directory this RuleCache maintains rules on under.
        /// </summary>
        public string RootDirectory
        {
            get
            {
                return _strRootDirectory;
            }
        }

        #endregion

        #region Public events ***************************** PUBLIC EVENTS *******************************************************

        private event EventHandler _eventRuleChanged;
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
        /// Raised for a change to any cached rule; the handler receives the cache as sender and
        /// gets no detail on which rule changed.
        /// </summary>
        protected internal void OnRuleChanged() // called on any rule change
        {
            if (_eventRuleChanged != null) _eventRuleChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Public Methods ***************************** PUBLIC METHODS *******************************************************

        /// <summary>
        /// Gets the current cached rule from the given rule object. This method calls 
        /// GetRule(rbRule.GetType(), false), effectively searching for a matching rule in the cache.
        /// </summary>
        /// <param name="rbRule">A rule object to search the cache for. The rule is used to identify the rule type to search on.</param>
        /// <returns>Returns a rule from the cache that is of the same type as the given rode instance.</returns>
        public Rule_Base GetRule(Rule_Base rbRule)
        {
            return GetRule(rbRule.GetType());
        }

        /// <summary>
        /// Gets the current cached rule from the given rule type. This method calls 
        /// GetRule(typeRule, false), effectively searching the cache for a matching rule.
        /// </summary>
        /// <param name="typeRule">The rule to search in the rule cache for.</param>
        /// <returns>Returns a rule from the cache that is of the given type.</returns>
        public Rule_Base GetRule(Type typeRule)
        {
            return GetRule(typeRule, false);
        }

        /// <summary>
        /// Gets the current cached rule from the given rule type, with an option to force-create new rule instances.
        /// </summary>
        /// <param name="typeRule"> The rule to search in the rule cache for.</param>
        /// <param name="bForceCreate">When true, a new RuleSet will be created and stored in the rule cache regardless of any existing rule.</param>
        /// <returns>Returns a rule from the cache that is of a given type. If bForceCreate is true, a new RuleSet will be created and stored in the rule cache regardless of any existing rule.</returns>
        public Rule_Base GetRule(Type typeRule, bool bForceCreate)
        {
            // With bForceCreate, the new instance is stored first, so the TryGetValue below finds
            // it and never loads from disk.
            Rule_Base rbCurrRule = null;

            if (bForceCreate)
            {

                // Activator.CreateInstance needs typeRule to have a public parameterless
                // constructor and to derive from Rule_Base, or the call or the cast throws.
                rbCurrRule = (Rule_Base)Activator.CreateInstance(typeRule);

                rbCurrRule.SetOwner(this);
                _dictRules[typeRule] = rbCurrRule;
            }

            if (!_dictRules.TryGetValue(typeRule, out rbCurrRule))
            {
                // Any existing file is read only on the first lookup of a type; later calls return
                // the cached instance until ClearCache is called.
                rbCurrRule = LoadRule(typeRule);
                if (rbCurrRule == null)
                {
                    // A null result covers both a missing file and a file that failed to decode,
                    // which LoadRule has already deleted.
                    rbCurrRule = (Rule_Base)Activator.CreateInstance(typeRule);
                }

                // The owner must be set before the rule is handed out, or property changes on it
                // will not raise RuleChanged.
                rbCurrRule.SetOwner(this);
                _dictRules[typeRule] = rbCurrRule;
            }

            return rbCurrRule;
        }

        /// <summary>
        /// Saves all rules currently in the cache to disk at the cache's root directory.
        /// </summary>
        /// <remarks>
        /// This method may not be required under normal operation. It can, however, be useful in situions where
        /// the cache has not been saved automatically. E.g., recovering from a crash.
        /// </remarks>
        public void SaveAll()
        {
            // Every cached rule is written again whether or not it changed, and a failed write is
            // silently dropped.
            foreach (KeyValuePair<Type, Rules.Rule_Base> kvp in _dictRules)
            {
                SaveRule(kvp.Value);
            }
        }

        /// <summary>
        /// Clears the rule cache.
        /// </summary>
        /// <remarks>
        /// This method may not be required under normal operation. It can, however, be useful in situions where
        /// rule data changes outside of the rule engine, e.g., if deleting the entire directory and recreating, requirring a refresh of the cache.
        /// </remarks>
        public void ClearCache()
        {
            foreach (KeyValuePair<Type, Rules.Rule_Base> kvp in _dictRules)
            {
                // Detaching stops rules still held by callers from raising RuleChanged on this
                // cache after it is cleared.
                kvp.Value.SetOwner(null);
            }
            _dictRules.Clear();
        }

        #endregion

        #region Private IO ***************************** LOAD / SAVE RULES *******************************************************
        /// <summary>
        /// Returns null when the file is missing or cannot be decoded; a file that throws while
        /// being read is deleted, so its settings are lost and defaults are used next time.
        /// </summary>
        private Rule_Base LoadRule(Type typeRule)
        {
            string strLoadFile;
            Rule_Base rbCurrRule = null;

            strLoadFile = MakeFileName(typeRule);

            try
            {
                if (File.Exists(strLoadFile))
                {
                    // The last argument lets a byte order mark override UTF-8 when the file starts
                    // with one.
                    using (TextReader trIn = new StreamReader(strLoadFile, Encoding.UTF8, true))
                    {
                        rbCurrRule = (Rule_Base)JSON.DecodeFrom(trIn, typeRule);
                    }
                }
            }
            catch (Exception)
            {
                try
                {
                    File.Delete(strLoadFile);
                }
                catch
                { // connot delete - what can I do?
                }

                // didn't load, don't know why - could be a rogue file from a previous version?
                // for now, we will ignore
            }

            return rbCurrRule;
        }



        /// <summary>
        /// On failure the partly written file is deleted, so a later load falls back to defaults
        /// and not to half-written JSON.
        /// </summary>
        private void SaveRule(Rule_Base ruleBase)
        {
            Type typeRule = ruleBase.GetType();
            string strSaveFile = MakeFileName(typeRule);

            try
            {
                using (TextWriter trOut = new StreamWriter(strSaveFile, false, Encoding.UTF8))
                {
                    JSON.EncodeTo(ruleBase, trOut);
                }
            }
            catch (Exception)
            {
                try
                {
                    File.Delete(strSaveFile);
                }
                catch
                { // connot delete - what can I do?
                }

                // didn't save, don't know why - could be rogue directory/drive/whatever?
                // for now, we will ignore
            }
        }

        /// <summary>
        /// Creates the root directory as a side effect, so even a load makes the folder. The file
        /// is named from the short type name, so two rule types with the same name in different
        /// namespaces share one file. For example, Rule_ChangeCase gives
        /// "&lt;root&gt;/Rule_ChangeCase.rule".
        /// </summary>
        private string MakeFileName(Type typeRule)
        {
            string strSaveDir = _strRootDirectory;
            Directory.CreateDirectory(strSaveDir);

            char chDirecotrySeparator = Path.DirectorySeparatorChar;
            return strSaveDir + chDirecotrySeparator + typeRule.Name + ".rule";
        }
        #endregion

        #region IRuleContainer Members ***************************** IRULECONTAINER IFACE *******************************************************
        void IRuleContainer.RuleHasChanged(Rule_Base rbRule)
        {
            OnRuleChanged();
        }
        #endregion

        #region Private JSON Convert ***************************** PRIVATE JSON CONVERT *******************************************************
        /// <summary>
        /// A TimeSpan is stored as total milliseconds in invariant culture, so 1.5 seconds is
        /// written as 1500, whatever the machine locale.
        /// </summary>
        private void SerializeTimeSpan(JsonWriter writer, object data)
        {
            TimeSpan tsData = (TimeSpan)data;
            writer.WriteText(tsData.TotalMilliseconds.ToString(CultureInfo.InvariantCulture), false);
        }

        private object DeserializeTimeSpan(JsonReader iterator)
        {
            // Parses with the invariant culture to match SerializeTimeSpan; a non-numeric value
            // throws, which sends LoadRule into its delete path.
            return TimeSpan.FromMilliseconds(double.Parse(iterator.Node.Value, CultureInfo.InvariantCulture));
        }
        #endregion
    }
}
