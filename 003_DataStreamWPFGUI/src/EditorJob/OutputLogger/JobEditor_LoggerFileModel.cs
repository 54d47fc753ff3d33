using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DataApp.Shared.WPFGUI.Helper;
using DataStream.Engine.Job.Rules.OutputContainer.Containers;
using DataStream.Engine.Job.Rules.OutputLogger.Loggers;
using DataStream.WPFGUI.EditorJob.Interface;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.Text.TextFile;
using WelmeLio.Core.Text.Helper;

namespace DataStream.WPFGUI.EditorJob.OutputLogger
{
    /// <summary>
    /// Rule Editor Model for the File Logger 
    /// </summary>
    public partial class JobEditor_LoggerFileModel : JobEditorModel_BaseProcess<RuleLogger_File>
    {
        #region Fields
        private readonly ListEntryCollection<TextFileEncoding.EncodingSupported> _listEndodings;
        private readonly ListEntryCollection<string> _listEndodingsSpecific;



        private RelayCommand _cmdEditTemplate;


        #endregion

        #region Startup

        public JobEditor_LoggerFileModel(IJobContainer jobContainer, RuleLogger_File ruleEdit) : base(jobContainer, ruleEdit)
        {
            //Logger - Suported Encodings Built in
            _listEndodings = new ListEntryCollection<TextFileEncoding.EncodingSupported>(() => DropDownLists.GetTextFileEncoding(true));

            //Logger - All encodings Supported by System
            _listEndodingsSpecific = new ListEntryCollection<string>(GetEncodings);

            // Only directory containers are offered as targets for the file logger.
            UpdateContainers(JobRules.OutputContainers.Where(cont => cont is RuleOutput_Directory));
        }


        /// <summary>
        /// Dispose Managed Objects 
        /// </summary>
        protected override void DisposeObject()
        {
            base.DisposeObject();
        }

        #endregion


        #region Properties

        /// <summary>
        /// List of Encodings
        /// </summary>
        public ListEntryCollection<TextFileEncoding.EncodingSupported> EncodingsSupported => _listEndodings;

        /// <summary>
        /// Specific Encodings in System
        /// </summary>
        public ListEntryCollection<string> EncodingsSpecific => _listEndodingsSpecific;

        /// <summary>
        /// Enable Encodings Supported 
        /// </summary>
        public bool EnableEncodingsSpecific => Rule.Encoding == TextFileEncoding.EncodingSupported.Specific;

        /// <summary>
        /// Edit Template 
        /// </summary>
        public ICommand CommandEditTemplate => _cmdEditTemplate ?? (_cmdEditTemplate = new RelayCommand(ActionEditTemplate, CanEditTemplate));
        #endregion

        #region Methods
        /// <summary>
        /// Can Edit Template 
        /// </summary>
        private bool CanEditTemplate(object objParam)
        {
            //Enable when a rule is set
            return Rule != null;
        }
        #endregion

        protected override void OnRuleChanged(string propertyName)
        {
            // EnableEncodingsSpecific depends on Rule.Encoding, so it is re-raised on every rule
            // change to keep the specific list enabled only for Custom.
            RaisePropertyChanged("EnableEncodingsSpecific");

            base.OnRuleChanged(propertyName);
        }

        /// <summary>
        /// Get Encodings from System 
        /// </summary>
        private IEnumerable<ListEntry<string>> GetEncodings()
        {
            // Entries are sorted by encoding name; the display shows the upper-cased name and
            // display name, while the stored value keeps the name as reported, e.g. "utf-8".
            return System.Text.Encoding.GetEncodings().OrderBy(ei => ei.Name).Select(ei => new ListEntry<string>(ei.Name.ToUpper() + " - " + ei.DisplayName, ei.Name));
        }
    }
}
