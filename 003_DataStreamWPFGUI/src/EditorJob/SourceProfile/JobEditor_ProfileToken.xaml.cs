/*
 * Holds the WPF control and the view model that edit a token source profile rule. The view model
 * wraps the rule's TextFile in a TextFileSourceModel and offers directory, Azure Blob and HTTP
 * request containers as sources. It also derives two flags that are the inverse of the rule's
 * new-line separation settings. Because those flags hold no state of their own, OnRuleChanged
 * raises their change notifications whenever the matching rule property changes.
 */
using DataStream.Engine.Job.Rules;
using DataStream.WPFGUI.EditorJob.Interface;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DataStream.WPFGUI.EditorJob.SourceProfile
{
    /// <summary>
    /// Interaction logic for JobEditor_ProfileToken.xaml
    /// </summary>
    public partial class JobEditor_ProfileToken : UserControl, IJobEditor
    {
        public JobEditor_ProfileToken()
        {
            InitializeComponent();
            // The handler unhooks itself on the first Unloaded, so it runs once per control
            // instance.
            this.Unloaded += Control_Unloaded;
        }

        public JobEditor_ProfileTokenModel ViewModel
        {
            // A DataContext of the wrong type throws InvalidCastException; a null DataContext
            // yields null.
            get { return (JobEditor_ProfileTokenModel)this.DataContext; }
        }

        JobRule_Base IJobEditor.Rule
        {
            get { return ViewModel.Rule; }
        }

        private void Control_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= Control_Unloaded;
        }
    }

    public class JobEditor_ProfileTokenModel : JobEditorModel_BaseProcess<DataStream.Engine.Job.Rules.SourceProfile.Profiles.RuleProfile_Token>
    {
        private readonly WPFGUI.Component.ViewModel.TextFileSourceModel _fileSourceModel;

        #region Constructor

        public JobEditor_ProfileTokenModel(IJobContainer jobContainer, DataStream.Engine.Job.Rules.SourceProfile.Profiles.RuleProfile_Token ruleEdit)
            : base(jobContainer, ruleEdit)
        {
            // Created once from the rule's TextFile after the base constructor has run.
            _fileSourceModel = new WPFGUI.Component.ViewModel.TextFileSourceModel(ruleEdit.TextFile);

            // Sets containers that can be used as sources.
            UpdateContainers(JobRules.SourceContainers.Where(cont => cont is DataStream.Engine.Job.Rules.SourceContainer.Containers.RuleSource_Directory ||
                                                                     cont is DataStream.Engine.Job.Rules.SourceContainer.Containers.RuleSource_AzureBlob ||
                                                                     cont is DataStream.Engine.Job.Rules.SourceContainer.Containers.RuleSource_HTTPRequest));
        }

        protected override void DisposeObject()
        {
            base.DisposeObject();
        }

        #endregion Constructor

        #region ViewModel Properties

        public WPFGUI.Component.ViewModel.TextFileSourceModel FileSourceModel
        {
            get { return _fileSourceModel; }
        }

        /// <summary>
        /// This is the inverse of Rule.RecordSeparateNewLine: true there gives false here, and
        /// false gives true. It is computed on each read, so bindings refresh only through the
        /// notification raised in OnRuleChanged.
        /// </summary>
        public bool EnableRecordSeperate
        {
            get { return !Rule.RecordSeparateNewLine; }
        }

        /// <summary>
        /// This is the inverse of Rule.FieldSeparateNewLine, computed on each read the same way as
        /// EnableRecordSeperate.
        /// </summary>
        public bool EnableFieldSeperate
        {
            get { return !Rule.FieldSeparateNewLine; }
        }

        #endregion ViewModel Properties

        #region Methods

        /// <summary>
        /// Maps each rule property to the derived flag that depends on it, so a change to
        /// RecordSeparateNewLine re-raises EnableRecordSeperate. Other property names match no case
        /// and go straight to the base.
        /// </summary>
        protected override void OnRuleChanged(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(Rule.RecordSeparateNewLine):
                    RaisePropertyChanged(nameof(EnableRecordSeperate));
                    break;
                case nameof(Rule.FieldSeparateNewLine):
                    RaisePropertyChanged(nameof(EnableFieldSeperate));
                    break;
            }
            // The base call runs for every property name, including the two handled above, so base
            // handling is kept.
            base.OnRuleChanged(propertyName);
        }

        #endregion Methods
    }
}
