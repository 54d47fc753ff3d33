/*
 * Holds the WPF control and the view model that edit an XML source profile rule. The control casts
 * DataContext to its view model and exposes that model's rule through IJobEditor. The view model
 * builds a TextFileSourceModel over the rule's TextFile for binding and limits source choices to
 * directory, Azure Blob and HTTP request containers. ViewModel and the rule can be read only after
 * DataContext is set to a JobEditor_ProfileXMLModel.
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
    /// Interaction logic for JobEditor_ProfileXML.xaml
    /// </summary>
    public partial class JobEditor_ProfileXML : UserControl, IJobEditor
    {
        public JobEditor_ProfileXML()
        {
            InitializeComponent();
            // Self-removing subscription: the first Unloaded detaches the handler.
            this.Unloaded += Control_Unloaded;
        }

        public JobEditor_ProfileXMLModel ViewModel
        {
            get { return (JobEditor_ProfileXMLModel)this.DataContext; }
        }

        JobRule_Base IJobEditor.Rule
        {
            // This is an explicit interface member, reachable only through an IJobEditor
            // reference, and it throws if ViewModel is null.
            get { return ViewModel.Rule; }
        }

        private void Control_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= Control_Unloaded;
        }
    }

    /// <summary>
    /// The generic argument types the base Rule as RuleProfile_XML.
    /// </summary>
    public class JobEditor_ProfileXMLModel : JobEditorModel_BaseProcess<DataStream.Engine.Job.Rules.SourceProfile.Profiles.RuleProfile_XML>
    {
        private readonly WPFGUI.Component.ViewModel.TextFileSourceModel _fileSourceModel;

        #region Constructor

        public JobEditor_ProfileXMLModel(IJobContainer jobContainer, DataStream.Engine.Job.Rules.SourceProfile.Profiles.RuleProfile_XML ruleEdit)
            : base(jobContainer, ruleEdit)
        {
            // Built once from ruleEdit.TextFile and kept for the model's lifetime.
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
