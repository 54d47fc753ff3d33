using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using WelmeLio.Core.Text.RuleEngine.Events;
using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

namespace WelmeLio.Core.Text.RuleEngine
{
    ///<summary>A set of Rules that can be applied to a tree or single file</summary>
    [XmlRoot("Rule_Set")]
    public class RuleSet
    {
        private event RuleChangedEventHandler _evntRuleAdded;
        private event RuleChangedEventHandler _evntRuleRemoving;
        private event RuleChangedEventHandler _evntRuleRemoved;
        private event RuleChangedEventHandler _evntRuleChanged;
        private event EventHandler _evntRulesClearing;
        private event EventHandler _evntRulesCleared;

        /// <summary>
        /// Guards only the cached executor, which GetProcessor builds and ResetProcessor drops.
        /// </summary>
        private object _objLock = new object();
        private RuleCollection _rcRules;
        private string _strFileName = string.Empty;
        private int _intChangeCount;
        private ProcessorExecutor _pcProcess;
        /// <summary>
        /// One args object is reused for every event, so handlers must not keep it past their call.
        /// </summary>
        private RuleChangedEventArgs _changedEventArgs = new RuleChangedEventArgs();

        ///<summary>Default constructor</summary>
        public RuleSet()
        {
            _rcRules = new RuleCollection(this);
        }

        ///<summary>The name of the RuleSet</summary>
        public string Name
        {
            get
            {
                // Sets that were never saved or came from XML show a default name.
                if (string.IsNullOrEmpty(_strFileName))
                    return "New Rule Set";
                else
                    return Path.GetFileNameWithoutExtension(_strFileName);
            }
        }

        ///<summary>The filename</summary>
        public string FileName
        {
            get { return _strFileName; }
        }

        ///<summary>The Set of Rules to be applied</summary>
        public RuleCollection Rules
        {
            get { return _rcRules; }
        }

        ///<summary>Returns the number of times the Rule set has been amended since it was last saved</summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public int ChangeCount
        {
            get { return _intChangeCount; }
        }

        ///<summary>Returns true is the Rule Set has been amended since it was last saved</summary>
        public bool HasChanged()
        {
            return _intChangeCount > 0;
        }

        ///<summary>Returns true if the Rule set can be saved back to its original file; false if it has never been saved</summary>
        public bool CanAutoSave()
        {
            // Returns false for an empty name as well as for a file that was deleted.
            return File.Exists(_strFileName);
        }

        ///<summary>Saves the Rule set back to its original file</summary>
        public void Save()
        {
            // Writes to the current name without extension checks and marks the set unchanged.
            ToFile(_strFileName, this);
            _intChangeCount = 0;
        }

        ///<summary>Saves the Rule set to a new file</summary>
        public void Save(string strFileName)
        {
            // The extension is forced to ".ruleset" before writing, and the set then takes that
            // file as its own.
            strFileName = CheckFileName(strFileName);
            ToFile(strFileName, this);
            _strFileName = strFileName;
            _intChangeCount = 0;
        }

        ///<summary>Saves the Rule set to a new file</summary>
        public void SaveAs(string strFileName)
        {
            // Unlike Save, the set keeps its old file name and change count, so it still reports
            // unsaved changes.
            strFileName = CheckFileName(strFileName);
            ToFile(strFileName, this);
        }

        ///<summary>Raised whenever a rule is added</summary>
        public event RuleChangedEventHandler RuleAdded
        {
            add
            {
                _evntRuleAdded += value;
            }
            remove
            {
                _evntRuleAdded -= value;
            }
        }

        ///<summary>Called whenever a rule has been added</summary>
        protected internal void OnRuleAdded(int intPosition)
        {
            // Every edit counts once and drops the cached executor so the next run sees the new
            // rules.
            _intChangeCount++;
            ResetProcessor();

            if (_evntRuleAdded != null)
            {
                _changedEventArgs.SetState(intPosition);
                _evntRuleAdded(this, _changedEventArgs);
            }
        }

        ///<summary>Raised whenever a rule is removing</summary>
        public event RuleChangedEventHandler RuleRemoving
        {
            add
            {
                _evntRuleRemoving += value;
            }
            remove
            {
                _evntRuleRemoving -= value;
            }
        }

        ///<summary>Called whenever a rule is about to be removed</summary>
        protected internal void OnRuleRemoving(int intPosition)
        {
            // The count and reset happen before removal, so a removal counts once even though
            // OnRuleRemoved adds nothing.
            _intChangeCount++;
            ResetProcessor();

            if (_evntRuleRemoving != null)
            {
                _changedEventArgs.SetState(intPosition);
                _evntRuleRemoving(this, _changedEventArgs);
            }
        }

        ///<summary>Raised whenever a rule is removed</summary>
        public event RuleChangedEventHandler RuleRemoved
        {
            add
            {
                _evntRuleRemoved += value;
            }
            remove
            {
                _evntRuleRemoved -= value;
            }
        }

        ///<summary>Called whenever a rule has been removed</summary>
        protected internal void OnRuleRemoved(int intPosition)
        {
            // No count or reset here; OnRuleRemoving already did both.
            if (_evntRuleRemoved != null)
            {
                _changedEventArgs.SetState(intPosition);
                _evntRuleRemoved(this, _changedEventArgs);
            }
        }

        ///<summary>Raised whenever a rule is changed</summary>
        public event RuleChangedEventHandler RuleChanged
        {
            add
            {
                _evntRuleChanged += value;
            }
            remove
            {
                _evntRuleChanged -= value;
            }
        }

        ///<summary>Called whenever a rule changes</summary>
        protected internal void OnRuleChanged(int intPosition)
        {
            _intChangeCount++;
            ResetProcessor();

            if (_evntRuleChanged != null)
            {
                _changedEventArgs.SetState(intPosition);
                _evntRuleChanged(this, _changedEventArgs);
            }
        }

        ///<summary>Raised before the rules are cleared</summary>
        public event EventHandler RulesClearing
        {
            add
            {
                _evntRulesClearing += value;
            }
            remove
            {
                _evntRulesClearing -= value;
            }
        }

        ///<summary>Called before the rules are cleared</summary>
        protected internal void OnRulesClearing()
        {
            // Clearing counts once and resets here; OnRulesCleared adds nothing.
            _intChangeCount++;
            ResetProcessor();

            if (_evntRulesClearing != null)
                _evntRulesClearing(this, EventArgs.Empty);
        }

        ///<summary>Raised after the rules are cleared</summary>
        public event EventHandler RulesCleared
        {
            add
            {
                _evntRulesCleared += value;
            }
            remove
            {
                _evntRulesCleared -= value;
            }
        }

        ///<summary>Called after the rules are cleared</summary>
        protected internal void OnRulesCleared()
        {
            if (_evntRulesCleared != null)
                _evntRulesCleared(this, EventArgs.Empty);
        }

        ///<summary>Returns the Rule Set that was serialized in the file specified</summary>
        public static RuleSet FromFile(string strFileName)
        {
            RuleSet rsLoaded = null;
            XmlSerializer xsLoad = null;

            using (TextReader tr = new StreamReader(strFileName, System.Text.Encoding.UTF8, true))
            {
                using (XmlTextReader xtr = new XmlTextReader(tr))
                {
                    // With no resolver, external entities and DTD references are not fetched while
                    // reading.
                    xtr.XmlResolver = null;
                    xsLoad = new XmlSerializer(typeof(RuleSet));
                    // Unknown content is passed to empty handlers, so extra or old elements are
                    // skipped instead of failing the load.
                    xsLoad.UnknownAttribute += new XmlAttributeEventHandler(xsLoad_UnknownAttribute);
                    xsLoad.UnknownElement += new XmlElementEventHandler(xsLoad_UnknownElement);
                    xsLoad.UnknownNode += new XmlNodeEventHandler(xsLoad_UnknownNode);
                    xsLoad.UnreferencedObject += new UnreferencedObjectEventHandler(xsLoad_UnreferencedObject);
                    rsLoaded = (RuleSet)xsLoad.Deserialize(xtr);
                    // Loading sets the file name and zeroes the count so a fresh load reads as
                    // unchanged; this follows any events raised while the collection filled.
                    rsLoaded._strFileName = strFileName;
                    rsLoaded._intChangeCount = 0;
                }
            }

            return rsLoaded;
        }

        ///<summary>Returns the Rule Set that was serialized by the XML</summary>
        public static RuleSet FromXML(string strXML)
        {
            RuleSet rsLoaded = null;
            XmlSerializer xsLoad = null;

            using (StringReader sr = new StringReader(strXML))
            {
                using (XmlTextReader xtr = new XmlTextReader(sr))
                {
                    xtr.XmlResolver = null;
                    xsLoad = new XmlSerializer(typeof(RuleSet));
                    xsLoad.UnknownAttribute += new XmlAttributeEventHandler(xsLoad_UnknownAttribute);
                    xsLoad.UnknownElement += new XmlElementEventHandler(xsLoad_UnknownElement);
                    xsLoad.UnknownNode += new XmlNodeEventHandler(xsLoad_UnknownNode);
                    xsLoad.UnreferencedObject += new UnreferencedObjectEventHandler(xsLoad_UnreferencedObject);
                    rsLoaded = (RuleSet)xsLoad.Deserialize(xtr);
                    // Sets built from XML have no file, so CanAutoSave is false until saved with a
                    // name.
                    rsLoaded._strFileName = string.Empty;
                    rsLoaded._intChangeCount = 0;
                }
            }

            return rsLoaded;
        }

        /// <summary>
        /// Overwrites any existing file; a failure can leave it partly written.
        /// </summary>
        public static void ToFile(string strFileName, RuleSet rcSave)
        {
            XmlSerializer xsSave = null;

            using (TextWriter tw = new StreamWriter(strFileName, false, System.Text.Encoding.UTF8))
            {
                using (XmlTextWriter xtw = new XmlTextWriter(tw))
                {
                    xsSave = new XmlSerializer(typeof(RuleSet));
                    xtw.Formatting = System.Xml.Formatting.Indented;
                    xsSave.Serialize(xtw, rcSave);
                }
            }
        }

        ///<summary>Checks to see that the specified file name has the correct extension</summary>
        public static string CheckFileName(string strFileName)
        {
            // Example: "C:\sets\mine.txt" becomes "C:\sets\mine.ruleset".
            return Path.ChangeExtension(strFileName, ".ruleset");
        }

        ///<summary>Processes the specified file with the Ruleset</summary>
        internal string ApplyRulesToFile(ProcessorContext fiFile)
        {
            ProcessorExecutor pcSetProcess = GetProcessor();
            return pcSetProcess.Execute(fiFile);
        }

        ///<summary>returns an executor for the contents of the ruleset</summary>
        internal ProcessorExecutor GetProcessor()
        {
            // The executor is built once per rule state and shared until a change resets it.
            lock (_objLock)
            {
                if (_pcProcess == null)
                    _pcProcess = new ProcessorExecutor(_rcRules);

                return _pcProcess;
            }
        }

        ///<summary>Forces a rebuild of the RuleSet set</summary>
        internal void ResetProcessor()
        {
            lock (_objLock)
            {
                _pcProcess = null;
            }
        }

        private static void xsLoad_UnreferencedObject(object sender, UnreferencedObjectEventArgs e)
        {
        }

        private static void xsLoad_UnknownNode(object sender, XmlNodeEventArgs e)
        {
        }

        private static void xsLoad_UnknownElement(object sender, XmlElementEventArgs e)
        {
        }

        private static void xsLoad_UnknownAttribute(object sender, XmlAttributeEventArgs e)
        {
        }
    }
}
