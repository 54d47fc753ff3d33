/*
 * View model for editing a ratio-based row split. An adaptor links the rule's Buckets list to a
 * bound collection of ItemSelect wrappers that the view shows as ViewBuckets. The add and delete
 * commands change Rule.Buckets, or the container that holds a bucket, rather than ViewBuckets. The
 * collection-changed handler is attached in the constructor and detached in DisposeObject, so
 * disposal must run to release it.
 */
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ListSync;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList;
using WelmeLio.Core.Text.Helper;
using System;
using System.Collections.Specialized;
using System.Windows.Input;
using DataTools.Engine.Operation.Definition.RowSplit;
using DataTools.Engine.Operation.Definition.RowSplit.Model;
using DataTools.WPFGUI.WindowView.Main.Interface;
using DataTools.WPFGUI.WindowView.Main.PanelEdit.SubPanels.Shared;

namespace DataTools.WPFGUI.WindowView.Main.PanelEdit.SubPanels.SplitRow
{
	public class SubSplitRow_RatioModel : SubSplitRow_BaseModel<SplitShape_RowRatio>
	{
		#region Variable

		/// <summary>
		/// This collection is created empty in the constructor and exposed for binding as
		/// AllocationTypes.
		/// </summary>
		private readonly ListEntryCollection<SplitShape_RowRatio.AllocationType> _allocationTypes;
		private readonly BoundItemCollection<RatioBucket, ItemList<RatioBucket>> _viewRatioBuckets;
		private readonly ObservableToBoundAdaptor<RatioBucket, ItemList<RatioBucket>> _viewRatioBucketsAdaptor;

		private RelayCommand _cmdAddColumn;
		private RelayCommand _cmdDelete;

		#endregion //Variable

		#region Constructor
		public SubSplitRow_RatioModel(ZoneBase zoneParent, IPanelEdit panelEdit, SplitShape_RowRatio ruleEdit) : base(zoneParent, panelEdit, ruleEdit)
		{
			_allocationTypes = new ListEntryCollection<SplitShape_RowRatio.AllocationType>();
			// The factory wraps each RatioBucket in an ItemSelect. That wrapper is the
			// ItemList<RatioBucket> that ActionDelete expects as its command parameter.
			_viewRatioBuckets = new BoundItemCollection<RatioBucket, ItemList<RatioBucket>>((rule) => { return new ItemSelect<RatioBucket>(rule); });
			// Rule.Buckets is the source and ViewBuckets is the target of the adaptor, and the
			// field keeps the link referenced for the lifetime of this view model.
			_viewRatioBucketsAdaptor = new ObservableToBoundAdaptor<RatioBucket, ItemList<RatioBucket>>(ruleEdit.Buckets, _viewRatioBuckets, true);
			_viewRatioBuckets.CollectionChanged += _viewRatioBuckets_CollectionChanged;
		}
		#endregion //Constructor

		#region Dispose

		protected override void DisposeObject()
		{
			// Removing the handler first means the view collection no longer references this
			// instance once it is disposed.
			_viewRatioBuckets.CollectionChanged -= _viewRatioBuckets_CollectionChanged;

			base.DisposeObject();
		}
		#endregion //Dispose

		#region Properties

		public override string Title
		{ get { return "Split Column"; } }

		public ListEntryCollection<SplitShape_RowRatio.AllocationType> AllocationTypes
		{ get { return _allocationTypes; } }

		public BoundItemCollection<RatioBucket, ItemList<RatioBucket>> ViewBuckets
		{ get { return _viewRatioBuckets; } }
		#endregion //Properties

		public override bool PeriodCallback()
		{
			return false;
		}

		public override void SaveSettings()
		{
			//Nothing to save, or any controls that want to store settings and state
		}

		#region Commands

		/// <summary>
		/// Command ~ Add bucket
		/// </summary>
		public ICommand CommandAddColumn
		{
			// The command is created on first read and reused afterwards, and CanAddColumn always
			// returns true, so it is always enabled.
			get { return _cmdAddColumn ?? (_cmdAddColumn = new RelayCommand(ActionAddColumn, CanAddColumn)); }
		}

		public RelayCommand CommandDelete
		{
			// No can-execute delegate is given, so the command is always enabled. Only an
			// ItemList<RatioBucket> parameter has any effect.
			get { return _cmdDelete ?? (_cmdDelete = new RelayCommand(ActionDelete)); }
		}
		#endregion Commands


		private void ActionAddColumn(Object objParam)
		{
			RatioBucket tNew = null;
			tNew = new RatioBucket();
			// The new bucket goes into the rule's own list, and ViewBuckets is built from that
			// list through the adaptor.
			Rule.Buckets.Add(tNew);
		}
		private Boolean CanAddColumn(Object objParam)
		{
			return true;
		}
		private void ActionDelete(Object objParam)
		{
			// Any other parameter, including null, is ignored.
			if (objParam is ItemList<RatioBucket> tBoundItem)
			{
				// The bucket is removed by position from whichever container holds it, which it
				// finds through GetContainer.
				var tContainer = tBoundItem.Model.GetContainer();
				var intIndex = tContainer.IndexOf(tBoundItem.Model);
				tContainer.RemoveAt(intIndex);
			}
		}

		private void _viewRatioBuckets_CollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
		{
			switch(e.Action)
			{
			}
		}
	}
}
