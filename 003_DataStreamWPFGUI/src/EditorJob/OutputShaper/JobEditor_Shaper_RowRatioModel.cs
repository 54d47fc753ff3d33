/*
 * Backs the editor for a shaper that allocates rows by ratio across a list of buckets. In the
 * constructor, an adaptor links the rule's Buckets collection to ViewBuckets, and each bucket is
 * wrapped through ItemSelect for display. The add and delete commands change the rule's own bucket
 * collection rather than the view list, and rely on that adaptor to carry the change over to
 * ViewBuckets.
 */
using System.Windows.Input;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Rules.OutputShaper.Shapers;
using DataStream.Engine.Job.Rules.OutputShaper.Shared;
using DataStream.WPFGUI.EditorJob.Interface;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ListSync;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.Text.Helper;

namespace DataStream.WPFGUI.EditorJob.OutputShaper
{
    /// <summary>
    /// Rule Editor Model for Allocating Rows by Ratio 
    /// </summary>
    public class JobEditor_Shaper_RowRatioModel : JobEditorModel_Base<RuleShaper_RowRatio>
    {
        #region Fields
        private readonly ListEntryCollection<RuleShaper_RowRatio.AllocationType> _allocationTypes;
        private readonly BoundItemCollection<RatioBucket, ItemList<RatioBucket>> _viewRatioBuckets;
        private ObservableToBoundAdaptorTyped<RatioBucket, ItemList<RatioBucket>> _viewRatioBucketsAdaptor;

        private RelayCommand _cmdAddColumn;
        private RelayCommand _cmdDelete;
        #endregion

        #region Startup

        /// <summary>
        /// Constructor 
        /// </summary>
        public JobEditor_Shaper_RowRatioModel(IJobContainer jobContainer, RuleShaper_RowRatio ruleEdit) : base(jobContainer, ruleEdit)
        {
            _allocationTypes = new ListEntryCollection<RuleShaper_RowRatio.AllocationType>();
            // The factory wraps each RatioBucket that enters the view as an ItemSelect, so the
            // view holds ItemList entries rather than raw buckets.
            _viewRatioBuckets = new BoundItemCollection<RatioBucket, ItemList<RatioBucket>>(rule => new ItemSelect<RatioBucket>(rule));
            // The adaptor is kept in a field so that the link from ruleEdit.Buckets to
            // _viewRatioBuckets stays referenced for as long as this model exists.
            _viewRatioBucketsAdaptor = new ObservableToBoundAdaptorTyped<RatioBucket, ItemList<RatioBucket>>(ruleEdit.Buckets, _viewRatioBuckets, true);
            _viewRatioBuckets.CollectionChanged += _viewRatioBuckets_CollectionChanged;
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
        /// Allocation Types 
        /// </summary>
        public ListEntryCollection<RuleShaper_RowRatio.AllocationType> AllocationTypes => _allocationTypes;

        /// <summary>
        /// View Buckets 
        /// </summary>
        public BoundItemCollection<RatioBucket, ItemList<RatioBucket>> ViewBuckets => _viewRatioBuckets;

        /// <summary>
        /// Add Column Command 
        /// </summary>
        public ICommand CommandAddColumn => _cmdAddColumn ?? (_cmdAddColumn = new RelayCommand(ActionAddColumn, CanAddColumn));

        /// <summary>
        /// Command Delete Selected Buckets 
        /// </summary>
        public RelayCommand CommandDelete => _cmdDelete ?? (_cmdDelete = new RelayCommand(ActionDelete));

        #endregion


        #region Commands

        /// <summary>
        /// Command Add Bucket 
        /// </summary>
        private void ActionAddColumn(object objParam)
        {
            //Add a new Bucket to the rule
            RatioBucket newBucket = null;
            newBucket = new RatioBucket();
            // The bucket is appended to Rule.Buckets, not to ViewBuckets, so the rule stays the
            // source of the list, and a new bucket starts with RatioBucket's default values.
            Rule.Buckets.Add(newBucket);
        }

        /// <summary>
        /// A bucket can always be added 
        /// </summary>
        private bool CanAddColumn(object objParam)
        {
            // Adding has no precondition, so the add command is always enabled, even when buckets
            // already exist.
            return true;
        }

        private void ActionDelete(object objParam)
        {
            // The parameter is expected to be a bound bucket entry from ViewBuckets. A null or any
            // other type is ignored, and nothing is removed.
            if (objParam is ItemList<RatioBucket> boundBucket)
            {
                // The bucket is removed by position from the container it reports for itself, so
                // the rule's collection changes first and the view follows it through the adaptor.
                var container = boundBucket.Model.GetContainer();
                int index = container.IndexOf(boundBucket.Model);

                container.RemoveAt(index);
            }
        }

        #endregion


        private void _viewRatioBuckets_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
        }
    }
}
