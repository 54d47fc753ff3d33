/*
 * Holds the WPF control and the view model that edit an SQL table source profile rule. The view
 * model connects the rule's Tables list to the bindable ViewTables collection through an adaptor
 * built in the constructor. The add and delete commands change only the rule's lists and never
 * touch ViewTables directly. Only SQL Server containers are offered as sources. DisposeObject
 * unhooks the collection handler, then disposes the adaptor, then runs base cleanup.
 */
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Rules;
using DataStream.WPFGUI.EditorJob.Interface;
using WelmeLio.Core.Collections.List.Indexed;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ListSync;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList;
using WelmeLio.Core.Text.Common;
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using WelmeLio.Core.MVVM.ViewModelList.Interface;
using WelmeLio.Core.Collections.Interfaces;
using System.Windows.Input;
using DataStream.Engine.Job.Rules.SourceProfile.Shared;
using WelmeLio.Core.Text.Helper;

namespace DataStream.WPFGUI.EditorJob.SourceProfile
{
    /// <summary>
    /// Interaction logic for JobEditor_ProfileSQLTable.xaml
    /// </summary>
    public partial class JobEditor_ProfileSQLTable : UserControl, IJobEditor
    {
        public JobEditor_ProfileSQLTable()
        {
            InitializeComponent();
            // The handler removes itself on the first Unloaded, so it runs at most once per
            // instance.
            this.Unloaded += Control_Unloaded;
        }

        public JobEditor_ProfileSQLTableModel ViewModel
        {
            // A DataContext of another type throws InvalidCastException; a null one returns null.
            get { return (JobEditor_ProfileSQLTableModel)this.DataContext; }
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

    public class JobEditor_ProfileSQLTableModel : JobEditorModel_BaseProcess<DataStream.Engine.Job.Rules.SourceProfile.Profiles.RuleProfile_SQLTable>
    {
        /// <summary>
        /// Each TableMarker item is wrapped in an ItemSelect&lt;TableMarker&gt; by the factory
        /// lambda passed here.
        /// </summary>
        private readonly BoundItemCollection<TableMarker, ItemList<TableMarker>> _viewTableMarkers = new BoundItemCollection<TableMarker, ItemList<TableMarker>>(rule => new ItemSelect<TableMarker>(rule));

        /// <summary>
        /// Not readonly because DisposeObject sets it to null after disposing it. The null check
        /// there stops a second DisposeObject call from disposing it again.
        /// </summary>
        private ObservableToBoundAdaptorTyped<TableMarker, ItemList<TableMarker>> _viewTableMarkersAdaptor;

        /// <summary>
        /// Both command fields start null and are filled on the first read of their properties,
        /// then reused.
        /// </summary>
        private RelayCommand _cmdAddTable;
        private RelayCommand _relayCmdDelete;

        #region Constructor

        public JobEditor_ProfileSQLTableModel(IJobContainer jobContainer, DataStream.Engine.Job.Rules.SourceProfile.Profiles.RuleProfile_SQLTable ruleEdit)
            : base(jobContainer, ruleEdit)
        {
            // Field initialisers run before the constructor body, so _viewTableMarkers already
            // exists when the adaptor is built from ruleEdit.Tables and it.
            _viewTableMarkersAdaptor = new ObservableToBoundAdaptorTyped<TableMarker, ItemList<TableMarker>>(ruleEdit.Tables, _viewTableMarkers, true);
            _viewTableMarkers.CollectionChanged += _viewTableMarkers_CollectionChanged;

            // Unlike the text-file profiles, only RuleSource_SQLServer containers pass this
            // filter.
            UpdateContainers(JobRules.SourceContainers.Where(cont => cont is DataStream.Engine.Job.Rules.SourceContainer.Containers.RuleSource_SQLServer));
        }

        protected override void DisposeObject()
        {
            // The handler is removed first, so no change raised while the adaptor is disposed
            // reaches this model.
            _viewTableMarkers.CollectionChanged -= _viewTableMarkers_CollectionChanged;

            if (_viewTableMarkersAdaptor != null)
            {
                _viewTableMarkersAdaptor.Dispose();
                _viewTableMarkersAdaptor = null;
            }

            // Base cleanup runs last, after this model's own adaptor is released.
            base.DisposeObject();
        }

        #endregion Constructor

        #region ViewModel Properties

        public BoundItemCollection<TableMarker, ItemList<TableMarker>> ViewTables
        {
            get { return _viewTableMarkers; }
        }

        public IEnumerable<ListEntry<TableMarker.NameCompareType>> NameCompareTypes
        {
            // The display list is rebuilt from the NameCompareType enum on every read and is not
            // cached.
            get { return Enum<TableMarker.NameCompareType>.GetDisplayList(); }
        }

        #endregion ViewModel Properties

        #region ViewModel Command Properties

        public ICommand CommandAddTable
        {
            // CanAddTable returns true for any parameter, so the add command is never disabled.
            get { return _cmdAddTable ?? (_cmdAddTable = new RelayCommand(ActionAddTable, CanAddTable)); }
        }

        public RelayCommand CommandDelete
        {
            // No can-execute delegate is supplied, so this command carries no enablement check of
            // its own.
            get { return _relayCmdDelete ?? (_relayCmdDelete = new RelayCommand(ActionDelete)); }
        }

        #endregion ViewModel Command Properties

        #region ViewModel Command Methods

        private void ActionAddTable(object objParam)
        {
            TableMarker tableMarker = null;
            // The new marker keeps its default settings and is added to the rule's list only.
            tableMarker = new TableMarker();
            Rule.Tables.Add(tableMarker);
        }

        private bool CanAddTable(object objParam)
        {
            return true;
        }

        private void ActionDelete(object objParam)
        {
            // The parameter must be the bound ItemList<TableMarker> wrapper. Null or any other
            // type makes the as-cast give null, and nothing is removed.
            ItemList<TableMarker> selected = objParam as ItemList<TableMarker>;

            if (selected != null)
            {
                // The marker is removed from the container it reports through GetContainer, not
                // from Rule.Tables by name. The cast throws if Model does not implement
                // IJobRuleElement.
                IJobRuleContainer tableContainer = ((IJobRuleElement)selected.Model).GetContainer();
                // The index is looked up from the model itself, so RemoveAt targets that exact
                // marker even if its list was reordered.
                int index = tableContainer.IndexOf(selected.Model);
                tableContainer.RemoveAt(index);
            }
        }

        #endregion ViewModel Command Methods

        #region Methods

        private void _viewTableMarkers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        #endregion Methods
    }
}
