/*
 * View model for editing a split by column value. An adaptor links the rule's ColumnValues to a
 * bound list of ItemSelect wrappers, and a column picker list is fed from source columns that the
 * host supplies. When SourceColumns is set, the old columns are detached from the picker list.
 * When the new value is not null, every column pick in the rule is cleared before the new columns
 * are attached. The add and delete commands edit Rule.ColumnValues, or the container that holds a
 * row, directly. The change handler is attached in the constructor and removed in DisposeObject.
 */
using WelmeLio.Core.Collections;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ListSync;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using System;
using System.Collections.Specialized;
using System.Windows.Input;
using DataTools.Engine.Operation.Definition.RowSplit;
using DataTools.Engine.Operation.Definition.RowSplit.Model;
using DataTools.WPFGUI.Model;
using DataTools.WPFGUI.WindowView.Main.Interface;
using DataTools.WPFGUI.WindowView.Main.PanelEdit.SubPanels.Shared;

namespace DataTools.WPFGUI.WindowView.Main.PanelEdit.SubPanels.SplitRow
{
	public class SubSplitRow_ValueModel : SubSplitRow_BaseModel<SplitShape_ColumnValue>
	{
		#region Variable

		/// <summary>
		/// This field stays null until the host sets SourceColumns, and the picker list is empty
		/// until then.
		/// </summary>
		private IDataColumnCollection _columnsSource;
		private readonly ColumnItemCollection _viewColumnSource;
		private readonly BoundItemCollection<ColumnValue, ItemList<ColumnValue>> _viewColumnValues;
		private readonly ObservableToBoundAdaptor<ColumnValue, ItemList<ColumnValue>> _viewColumnValuesAdaptor;

		private RelayCommand _cmdAddColumn;
		private RelayCommand _cmdDelete;

		#endregion //Variable

		#region Constructor
		public SubSplitRow_ValueModel(WelmeLio.Core.Architecture.ZoneManager.ZoneBase zoneParent, IPanelEdit panelEdit, SplitShape_ColumnValue ruleEdit) : base(zoneParent, panelEdit, ruleEdit)
		{
			// The picker list starts with no source columns and is filled only through the
			// SourceColumns setter.
			_viewColumnSource = new ColumnItemCollection(true);
			// Each ColumnValue is wrapped in an ItemSelect, which is the ItemList<ColumnValue>
			// type that ActionDelete checks for.
			_viewColumnValues = new BoundItemCollection<ColumnValue, ItemList<ColumnValue>>((rule) => { return new ItemSelect<ColumnValue>(rule); });
			// Rule.ColumnValues is the source and ColumnValues is the target of this link.
			_viewColumnValuesAdaptor = new ObservableToBoundAdaptor<ColumnValue, ItemList<ColumnValue>>(ruleEdit.ColumnValues, _viewColumnValues, true);
			_viewColumnValues.CollectionChanged += _viewColumnValues_CollectionChanged;
		}
		#endregion //Constructor

		#region Dispose

		protected override void DisposeObject()
		{
			// Removing the handler before base disposal leaves the bound list without a reference
			// to this instance.
			_viewColumnValues.CollectionChanged -= _viewColumnValues_CollectionChanged;

			base.DisposeObject();
		}
		#endregion //Dispose

		#region Properties

		public override string Title
		{ get { return "Split Column"; } }

		public IDataColumnCollection SourceColumns
		{
			get { return _columnsSource; }
			set {
				// Setting a value equal to the current one does nothing: no picks are cleared and
				// no notification is raised.
				if (!object.Equals(_columnsSource, value))
				{
					// The picker list is detached from the old columns before the field is
					// replaced.
					if (_columnsSource != null)
					{
						//Clear all
						_viewColumnSource.SourceColumns = null;
					}
					_columnsSource = value;
					// Picks are cleared only when a non-null source arrives. Switching from one
					// column set to another resets every ColumnValue.Column to null, while
					// switching to null only detaches the list and keeps the existing picks.
					if (_columnsSource!=null)
					{
						//Clear all previous picks
						foreach (var item in Rule.ColumnValues) { item.Column = null; }
						//Update mapping
						_viewColumnSource.SourceColumns = _columnsSource;
					}
					//Notify
					RaisePropertyChanged(nameof(SourceColumns));
				}
			}
		}

		public BoundItemCollection<ColumnValue, ItemList<ColumnValue>> ColumnValues
		{ get { return _viewColumnValues; } }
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
		/// Command ~ Add column
		/// </summary>
		public ICommand CommandAddColumn
		{
			// The command is created on first read and reused, and CanAddColumn always allows it.
			get { return _cmdAddColumn ?? (_cmdAddColumn = new RelayCommand(ActionAddColumn, CanAddColumn)); }
		}

		public RelayCommand CommandDelete
		{
			// Without a can-execute delegate the command is always enabled, and only an
			// ItemList<ColumnValue> parameter has any effect.
			get { return _cmdDelete ?? (_cmdDelete = new RelayCommand(ActionDelete)); }
		}
		#endregion Commands


		private void ActionAddColumn(Object objParam)
		{
			ColumnValue tNew = null;
			tNew = new ColumnValue();
			// The new row is added to the rule's list, and the bound ColumnValues list is built
			// from that list by the adaptor.
			Rule.ColumnValues.Add(tNew);
		}
		private Boolean CanAddColumn(Object objParam)
		{
			return true;
		}
		private void ActionDelete(Object objParam)
		{
			// A parameter of any other type, including null, is ignored.
			if (objParam is ItemList<ColumnValue> tBoundItem)
			{
				// The row is removed by position from the container that holds its model, which it
				// finds through GetContainer.
				var tContainer = tBoundItem.Model.GetContainer();
				var intIndex = tContainer.IndexOf(tBoundItem.Model);
				tContainer.RemoveAt(intIndex);
			}
		}

		private void _viewColumnValues_CollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
		{
			switch(e.Action)
			{
			}
		}
	}
}
