/*
 * Holds the WPF control and the view model that edit a JSON source profile rule. The control reads
 * its view model from DataContext and passes the model's rule out through IJobEditor. The view
 * model exposes the rule's TextFile through a TextFileSourceModel and restricts the source
 * container list to directory, Azure Blob and HTTP request containers. DataContext has to be a
 * JobEditor_ProfileJSONModel before ViewModel or the rule is read.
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
    /// Interaction logic for JobEditor_ProfileJSON.xaml
    /// </summary>
    public partial class JobEditor_ProfileJSON : UserControl, IJobEditor
    {
        public JobEditor_ProfileJSON()
        {
            InitializeComponent();
            // The handler unhooks itself when it first runs, so it fires for one Unloaded only.
            this.Unloaded += Control_Unloaded;
        }

        public JobEditor_ProfileJSONModel ViewModel
        {
            // A direct cast: a wrong DataContext type throws, and a null DataContext gives null.
            get { return (JobEditor_ProfileJSONModel)this.DataContext; }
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

    /// <summary>
    /// The generic argument makes the base Rule a RuleProfile_JSON.
    /// </summary>
    public class JobEditor_ProfileJSONModel : JobEditorModel_BaseProcess<DataStream.Engine.Job.Rules.SourceProfile.Profiles.RuleProfile_JSON>
    {
        private readonly WPFGUI.Component.ViewModel.TextFileSourceModel _fileSourceModel;

        #region Constructor

        public JobEditor_ProfileJSONModel(IJobContainer jobContainer, DataStream.Engine.Job.Rules.SourceProfile.Profiles.RuleProfile_JSON ruleEdit)
            : base(jobContainer, ruleEdit)
        {
            // Constructed once from the rule's TextFile after the base constructor has run.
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

        #endregion ViewModel Properties
    }
}
