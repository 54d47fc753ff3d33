using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using WelmeLio.Core.Text.RuleEngine.Rules;
using WelmeLio.Core.Text.RuleEngine.Events;
using WelmeLio.Core.Text.RuleEngine.RuleProcessors;

namespace WelmeLio.Core.Text.RuleEngine
{
    /// <summary>
    /// RuleSet. A rule set contains rules and applies them to file info objects.
    /// </summary>
    [XmlRoot("Rule_Set")]
    public class RuleSet
    {
        /// <summary>
        /// Guards only _pcProcess, so building and resetting the processor can run from different
        /// threads.
        /// </summary>
        private object _objLock = new object();
        private string _strFileName = string.Empty;
        private RuleCollection _rcRules;
        private int _intChangeCount = 0;
        private ProcessorExecutor _pcProcess = null;
        /// <summary>
        /// One args object is reused for every event, so a handler that keeps it will see its
        /// position overwritten by the next event.
        /// </summary>
        private RuleChangedEventArgs _changedEventArgs = new RuleChangedEventArgs();

        // constructor creates a new instance
        /// <summary>
        /// Creates a new, blank rule set.
        /// </summary>
        public RuleSet()
        {
            _rcRules = new RuleCollection(this);
        }
        #region Public Properties ***************************** PUBLIC PROPERTIES *******************************************************

        /// <summary>
        /// Gets the name of this rule set.
        /// </summary>
        public string Name
        {
            get
            {
                // A rule set that has never been saved or loaded from a file has no file name, so
                // it gets a fixed display name.
                if (string.IsNullOrEmpty(_strFileName)) // on creation
                    return "New Rule Set";

                return Path.GetFileNameWithoutExtension(_strFileName);
            }
        }

        /// <summary>
        /// Gets the file path where the rule set is stored.
        /// </summary>
        public string FileName
        {
            get
            {
                return _strFileName;
            }
        }

        /// <summary>
        /// Gets the rules that this rule set contains.
        /// </summary>
        public RuleCollection Rules
        {
            get
            {
                return _rcRules;
            }
        }

        /// <summary>
        /// If the rule set has been changes since it was last saved, then the number of changes since the last save.
        /// </summary>
        [XmlIgnore]
        public int ChangeCount
        {
            get
            {
                return _intChangeCount;
            }
        }

        #endregion

        #region Public Methods ***************************** PUBLIC METHODS *******************************************************

        /// <summary>
        /// If the rule set has been modifited since it was last saved, a call to save should be made.
        /// </summary>
        /// <returns></returns>
        public bool HasChanged()
        {
            return _intChangeCount > 0;
        }

        /// <summary>
        /// Gets whether the rule set's file exists, so that it can be saved automatically.
        /// </summary>
        /// <returns></returns>
        public bool CanAutoSave()
        {
            // False for a new rule set: File.Exists returns false for an empty path.
            return (File.Exists(_strFileName));
        }

        /// <summary>
        /// Saves the rule set.
        /// </summary>
        public void Save()
        {
            // Writes to the current file name; on a rule set that has never been saved, the empty
            // path makes the write throw.
            ToFile(_strFileName, this);
            _intChangeCount = 0;
        }

        /// <summary>
        /// Saves the rule set to a different location, which becomes the rule set's file.
        /// </summary>
        public void Save(string strFileName)
        {
            // The extension is forced to .ruleset before saving, and the file name and change
            // count are updated only after the write succeeds.
            strFileName = CheckFileName(strFileName);
            ToFile(strFileName, this);
            _strFileName = strFileName;
            _intChangeCount = 0;
        }

        /// <summary>
        /// Saves the rule set to a new location.
        /// </summary>
        /// <remarks>
        /// This method should not be used to save the rule set to a new location as the current
        /// rule set. E.g., The current msys rule set is "C:/OtherRuleSet.ruleset" and 
        /// the following line is executed: ruleSet.SaveAs("C:/MyRule.ruleset"). The saved file will
        /// have been saved in the new location, but the current RuleSet will still
        /// be "C:/OtherRuleSet.ruleset"
        /// </remarks>
        public void SaveAs(string strFileName)
        {
            // The file name and change count are left alone, so HasChanged still reports unsaved
            // changes after this call.
            strFileName = CheckFileName(strFileName);
            ToFile(strFileName, this);
        }
        #endregion

        #region Public Events ***************************** PUBLIC EVENTS *******************************************************
        private event RuleChangedEventHandler _evntRuleAdded;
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

        protected internal void OnRuleAdded(int intPosition)
        {
            // Add, removing, change and clearing each raise the count and drop the built
            // processor. The "after" events (RuleRemoved, RulesCleared) do not, so a removal
            // counts once.
            _intChangeCount++;
            ResetProcessor();

            if (_evntRuleAdded != null)
            {
                _changedEventArgs.SetState(intPosition);
                _evntRuleAdded(this, _changedEventArgs);
            }
        }

        private event RuleChangedEventHandler _evntRuleRemoving;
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

        protected internal void OnRuleRemoving(int intPosition)
        {
            _intChangeCount++;
            ResetProcessor();

            if (_evntRuleRemoving != null)
            {
                _changedEventArgs.SetState(intPosition);
                _evntRuleRemoving(this, _changedEventArgs);
            }
        }

        private event RuleChangedEventHandler _evntRuleRemoved;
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

        protected internal void OnRuleRemoved(int intPosition)
        {
            if (_evntRuleRemoved != null)
            {
                _changedEventArgs.SetState(intPosition);
                _evntRuleRemoved(this, _changedEventArgs);
            }
        }


        private event RuleChangedEventHandler _evntRuleChanged;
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

        /// <summary>
        /// intPosition can be -1 when a rule reports a change after it has left the collection.
        /// </summary>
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

        private event EventHandler _evntRulesClearing;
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

        protected internal void OnRulesClearing()
        {
            _intChangeCount++;
            ResetProcessor();

            if (_evntRulesClearing != null)
                _evntRulesClearing(this, EventArgs.Empty);
        }

        private event EventHandler _evntRulesCleared;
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

        protected internal void OnRulesCleared()
        {
            if (_evntRulesCleared != null)
                _evntRulesCleared(this, EventArgs.Empty);
        }
        #endregion

        #region Static Members ***************************** STATIC MEMBERS *******************************************************

        /// <summary>
        /// Returns a rule set object from a file path.
        /// </summary>
        /// <param name="strFileName">The location of the file to load.</param>
        /// <returns>The RuleSet loaded from the file.</returns>
        /// <remarks>
        /// The FileName for the rule set in Rule.FileName is the same as the path set in the strFileName paramater.
        /// Use FromFile to create a RuleSet that you want to edit.
        /// </remarks>
        public static RuleSet FromFile(string strFileName)
        {
            RuleSet rcLoad = null;
            // A new XmlSerializer is built on each call. The empty Unknown handlers below make
            // unknown attributes, elements and nodes be skipped without error.
            XmlSerializer xsLoad = new XmlSerializer(typeof(RuleSet));

            using (TextReader trIn = new StreamReader(strFileName, Encoding.UTF8, true))
            {

                using (XmlTextReader xttIn = new XmlTextReader(trIn))
                {
                    // Turning off DTD processing makes a file that contains a DTD throw, and no
                    // external entities are read.
                    xttIn.DtdProcessing = DtdProcessing.Prohibit;

                    xsLoad.UnknownAttribute += new XmlAttributeEventHandler(xsLoad_UnknownAttribute);
                    xsLoad.UnknownElement += new XmlElementEventHandler(xsLoad_UnknownElement);
                    xsLoad.UnknownNode += new XmlNodeEventHandler(xsLoad_UnknownNode);
                    xsLoad.UnreferencedObject += new UnreferencedObjectEventHandler(xsLoad_UnreferencedObject);

                    rcLoad = (RuleSet)xsLoad.Deserialize(xttIn);
                    // The file name and change count are set after deserialising, because the
                    // serializer does not fill these private fields.
                    rcLoad._strFileName = strFileName;
                    rcLoad._intChangeCount = 0;
                }
            }

            return rcLoad;
        }

        /// <summary>
        /// Deserialises an XML string to the RuleSet object.
        /// </summary>
        /// <param name="strXML">An XML.</param>
        /// <returns>The RuleSet.</returns>
        public static RuleSet FromXML(string strXML)
        {
            RuleSet rcLoad = null;
            XmlSerializer xsLoad = new XmlSerializer(typeof(RuleSet));

            using (StringReader trIn = new StringReader(strXML))
            {

                using (XmlTextReader xttIn = new XmlTextReader(trIn))
                {
                    xttIn.DtdProcessing = DtdProcessing.Prohibit;

                    xsLoad.UnknownAttribute += new XmlAttributeEventHandler(xsLoad_UnknownAttribute);
                    xsLoad.UnknownElement += new XmlElementEventHandler(xsLoad_UnknownElement);
                    xsLoad.UnknownNode += new XmlNodeEventHandler(xsLoad_UnknownNode);
                    xsLoad.UnreferencedObject += new UnreferencedObjectEventHandler(xsLoad_UnreferencedObject);

                    rcLoad = (RuleSet)xsLoad.Deserialize(xttIn);
                    // A rule set read from a string has no backing file, so Save() without a path
                    // cannot write it until Save(path) is called.
                    rcLoad._strFileName = string.Empty;
                    rcLoad._intChangeCount = 0;
                }
            }

            return rcLoad;
        }

        static void xsLoad_UnreferencedObject(object sender, UnreferencedObjectEventArgs e)
        {
        }

        static void xsLoad_UnknownNode(object sender, XmlNodeEventArgs e)
        {
        }

        static void xsLoad_UnknownElement(object sender, XmlElementEventArgs e)
        {
        }

        static void xsLoad_UnknownAttribute(object sender, XmlAttributeEventArgs e)
        {
        }

        /// <summary>
        /// Saves a rule set to a file path.
        /// </summary>
        /// <param name="strFileName">The path to save the rule file.</param>
        /// <param name="rcSave">The rule set to save to a file.</param>
        /// <remarks>
        /// A call to this method will save the passed in rule set to the file specified in the
        /// strFileName paramater. It will not make a call to Save() on the passed in rule set.
        /// The rule set passed in will remain at the same location the object originated from.
        /// </remarks>
        public static void ToFile(string strFileName, RuleSet rcSave)
        {
            XmlSerializer xsSave = new XmlSerializer(typeof(RuleSet));

            // Opening with append false truncates any existing file before the XML is written, so
            // a failure partway leaves a partial file.
            using (TextWriter twOut = new StreamWriter(strFileName, false, Encoding.UTF8))
            {
                using (XmlTextWriter xtwOut = new XmlTextWriter(twOut))
                {
                    xtwOut.Formatting = System.Xml.Formatting.Indented;
                    xsSave.Serialize(xtwOut, rcSave);
                }
            }
        }

        /// <summary>
        /// Replaces the extension of the specified file name with the rule set file extension.
        /// </summary>
        /// <param name="strFileName">The source file name to check for the rule set file extenion.</param>
        /// <returns>Returns the file name, altered as necessary.</returns>
        public static string CheckFileName(string strFileName)
        {
            const string strRuleExt = "ruleset";

            // Always gives the path with a .ruleset extension. For example, "C:\\a\\b.xml"
            // gives "C:\\a\\b.ruleset", and a bare name such as "b.txt" gives "b.ruleset".
            return Path.ChangeExtension(strFileName, strRuleExt);
        }
        #endregion

        #region Internal Methods / Members ***************************** INTERNAL *******************************************************



        /// <summary>
        /// Applies the rules to the file information object.
        /// </summary>
        /// <param name="fiFile">The file information object to apply the rules to.</param>
        /// <returns>Returns the new name for the file.</returns>
        internal string ApplyRulesToFile(ProcessorContext fiFile)
        {
            // Uses the cached executor, which any change event resets, so the next call sees the
            // current rules.
            return (GetProcessor()).Execute(fiFile);
        }

        internal ProcessorExecutor GetProcessor()
        {
            lock (_objLock)
            {
                if (_pcProcess == null)
                    _pcProcess = new ProcessorExecutor(_rcRules);

                return _pcProcess;
            }
        }

        internal void ResetProcessor()
        {
            lock (_objLock)
            {
                _pcProcess = null;
            }
        }
        #endregion
    }
}
