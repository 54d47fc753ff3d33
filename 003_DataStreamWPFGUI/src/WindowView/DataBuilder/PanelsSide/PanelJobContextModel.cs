/*
 * View model for a side panel that shows which cleaning rules changed a selected preview cell. It
 * holds the current cleaner rule and the column and row selectors taken from it. It also holds
 * three bound lists of matching operators for the column, the row and the cell. SetCell fills the
 * lists by checking the preview table's change monitor against each cleaner item in Container.
 * ClearCell empties the lists. Each list change raises the matching Have flag, so bindings follow
 * the counts.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using DataApp.Shared.Engine.DataClean.Helper;
using DataApp.Shared.Engine.DataClean.Rules;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Shared;
using DataStream.Engine.Job.CleanerManagement;
using DataStream.WPFGUI.WindowView.DataBuilder.Interface;
using DataStream.WPFGUI.WindowView.DataBuilder.Model;
using DataStream.WPFGUI.WindowView.DataBuilder.PreviewStore;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.DataStore.Interface;

namespace DataStream.WPFGUI.WindowView.DataBuilder.PanelsSide;

public class PanelJobContextModel : BaseComponentViewModel, ISidePanelJobContext
{
	/// <summary>
	/// Source of the cleaner items; SetCell returns false while it is null.
	/// </summary>
	private IBuilderContainer _previewContainer;
	/// <summary>
	/// The two selector fields below are worked out from this rule in its setter and are not set
	/// anywhere else.
	/// </summary>
	private CleanRule_Base _cleanerRuleCurrent;
	private RuleSelectionColumn_Base _columnSelectorCurrent;
	private RuleSelectionRow_Base _rowSelectorCurrent;

	/// <summary>
	/// Filled by SetCell and emptied only by ClearCell; AddRange appends, so results from an
	/// earlier SetCell stay until ClearCell runs.
	/// </summary>
	private readonly BoundCollection<CellChange> _viewOperationColumnRules;
	private readonly BoundCollection<CellChange> _viewOperationRowRules;
	private readonly BoundCollection<CellChange> _viewOperationCellRules;
	/// <summary>
	/// Kept non-null because the setter turns null into an empty string, which lets the setter read
	/// Length safely.
	/// </summary>
	private string _statusMessageCellPreview = String.Empty;

	public PanelJobContextModel(ZoneBase modelZone) 
		: base(modelZone)
	{
		this._viewOperationColumnRules = new BoundCollection<CellChange>();
		this._viewOperationRowRules = new BoundCollection<CellChange>();
		this._viewOperationCellRules = new BoundCollection<CellChange>();

		// These subscriptions are what notify the computed HaveViewOperation flags; without them
		// the bound visibility would not update.
		this._viewOperationColumnRules.CollectionChanged += _viewOperationColumnRules_CollectionChanged;
		this._viewOperationRowRules.CollectionChanged += _viewOperationRowRules_CollectionChanged;
		this._viewOperationCellRules.CollectionChanged += _viewOperationCellRules_CollectionChanged;
	}

	protected override void DisposeObject()
	{
		// Handlers are unhooked and the container is dropped before base disposal.
		this._viewOperationColumnRules.CollectionChanged -= _viewOperationColumnRules_CollectionChanged;
		this._viewOperationRowRules.CollectionChanged -= _viewOperationRowRules_CollectionChanged;
		this._viewOperationCellRules.CollectionChanged -= _viewOperationCellRules_CollectionChanged;

		this.Container = null;

		base.DisposeObject();
	}

	protected override void OnZoneChanging()
	{
		var currentZone = base.Zone;

		base.OnZoneChanging();
	}

	protected override void OnZoneChanged()
	{
		var currentZone = base.Zone;

		base.OnZoneChanged();
	}

	public IBuilderContainer Container
	{
		get => this._previewContainer;
		set
		{
			// Notification happens only when Equals reports a different container.
			if (!Equals(this._previewContainer, value))
			{
				var oldValue = this._previewContainer;
				this._previewContainer = value;
				var newValue = this._previewContainer;				

				this.RaisePropertyChanged(nameof(this.Container));	
			}
		}
	}

	/// <summary>
	/// The selector and Have properties are getter-only values computed from fields, so this setter
	/// raises all six notifications itself after it recomputes both selectors.
	/// </summary>
	public CleanRule_Base CurrentCleanerRule 
	{
		get => this._cleanerRuleCurrent;
		set
		{
			if (!object.Equals(this._cleanerRuleCurrent, value))
			{
				var oldValue = this._cleanerRuleCurrent;
				this._cleanerRuleCurrent = value;
				var newValue = this._cleanerRuleCurrent;

				// No rule (none selected) leaves no selectors.
				this._columnSelectorCurrent = this._cleanerRuleCurrent?.GetColumnSelector();
				this._rowSelectorCurrent = this._cleanerRuleCurrent?.GetRowSelector();

				this.RaisePropertyChanged(nameof(this.CurrentCleanerRule));
				this.RaisePropertyChanged(nameof(this.HaveCurrentCleanerRule));

				this.RaisePropertyChanged(nameof(this.CurrentCleanerColumnSelector));
				this.RaisePropertyChanged(nameof(this.HaveCurrentCleanerColumnSelector));			
						
				this.RaisePropertyChanged(nameof(this.CurrentCleanerRowSelector));
				this.RaisePropertyChanged(nameof(this.HaveCurrentCleanerRowSelector));			
			}
		}
	}
	/// <summary>
	/// Computed flags; the CurrentCleanerRule setter raises their notifications.
	/// </summary>
	public InvertableBool HaveCurrentCleanerRule => (this._cleanerRuleCurrent != null);

	public RuleSelectionColumn_Base CurrentCleanerColumnSelector => this._columnSelectorCurrent;
	public InvertableBool HaveCurrentCleanerColumnSelector => (this._columnSelectorCurrent != null);

	public RuleSelectionRow_Base CurrentCleanerRowSelector => this._rowSelectorCurrent;
	public InvertableBool HaveCurrentCleanerRowSelector => (this._rowSelectorCurrent != null);

	public BoundCollection<CellChange> ViewOperationColumnRules => this._viewOperationColumnRules;
	/// <summary>
	/// Notified from the CollectionChanged handlers below.
	/// </summary>
	public InvertableBool HaveViewOperationColumnRules => (this._viewOperationColumnRules.Count > 0);

	public BoundCollection<CellChange> ViewOperationRowRules => this._viewOperationRowRules;
	public InvertableBool HaveViewOperationRowRules => (this._viewOperationRowRules.Count > 0);

	public BoundCollection<CellChange> ViewOperationCellRules => this._viewOperationCellRules;
	public InvertableBool HaveViewOperationCellRules => (this._viewOperationCellRules.Count > 0);

	/// <summary>
	/// Null is stored as empty. HaveStatusMessageCellPreview is raised only when the text crosses
	/// between empty and non-empty. For example, "" to "x" raises it, but "a" to "b" does not.
	/// </summary>
	public string StatusMessageCellPreview 
	{ 
		get => this._statusMessageCellPreview;
		set
		{
			int oldValueLength = this._statusMessageCellPreview.Length;

			value = value ?? String.Empty;
			if (this.SetAndNotify(ref this._statusMessageCellPreview, value))
			{
				if ((oldValueLength > 0) && (this._statusMessageCellPreview.Length == 0) || 
				    (oldValueLength == 0) && (this._statusMessageCellPreview.Length > 0))
				{
					// Notify that the HaveStatusMessageCellPreview has changed
					this.RaisePropertyChanged(nameof(this.HaveStatusMessageCellPreview));	
				}
			}
		} 
	}
	public InvertableBool HaveStatusMessageCellPreview => !String.IsNullOrEmpty(this._statusMessageCellPreview);



	/// <summary>
	/// Returns false when there is no container or any argument is null. Otherwise, for each
	/// cleaner item, it asks the monitor for the column, row and cell change sets. It adds every
	/// operator of that cleaner whose ID is in a set, paired with the cleaner's reference. For
	/// example, if the column's change set holds the ID of one column operator in the first of two
	/// cleaners, one column entry is added.
	/// </summary>
	public bool SetCell(PreviewTable previewTable, 
	                    IDataColumn column, 
	                    IDataRow row) 
	{
		if (this._previewContainer == null)
			return false;
		#pragma warning disable S2583
		if ((previewTable != null) && (column != null) && (row != null))
		{
			DataApp.Shared.Engine.DataClean.DataCleanRules dataCleaner;
			CleanerReference cleanerReference;
			CleanerItem cleanerItem;

			for (var intLoop=0; intLoop < this._previewContainer.CleanerItems.Count; intLoop++)
			{
				cleanerItem = this._previewContainer.CleanerItems[intLoop];
				dataCleaner = cleanerItem.DataCleaner;
				cleanerReference = cleanerItem.Reference;
				// The monitor query depends only on the column, not on the cleaner item, so the
				// same change set is tested against each cleaner's operators.
				var cellChange = previewTable.Monitor.GetColumnChange(column);
				if (cellChange != null)
				{
					this._viewOperationColumnRules.AddRange(dataCleaner.ColumnOperators.Where((op) => cellChange.Contains(op.ID)).Select((op) => new CellChange(){ Rule = op, Reference = cleanerReference}));
				}

				cellChange = previewTable.Monitor.GetRowChange(row);
				if (cellChange != null)
				{
					this._viewOperationRowRules.AddRange(dataCleaner.RowOperators.Where((op) => cellChange.Contains(op.ID)).Select((op) => new CellChange(){ Rule = op, Reference = cleanerReference}));
				}

				cellChange = previewTable.Monitor.GetCellChange(column, row);
				if (cellChange != null)
				{
					this._viewOperationCellRules.AddRange(dataCleaner.CellOperators.Where((op) => cellChange.Contains(op.ID)).Select((op) => new CellChange(){ Rule = op, Reference = cleanerReference}));
				}
			}

			// The total counts every entry in the three lists, including entries left from earlier
			// calls. The status message is set only when the total is zero; otherwise it keeps its
			// current text.
			int intCount = this._viewOperationColumnRules.Count + this._viewOperationRowRules.Count + this._viewOperationCellRules.Count;
			if (intCount == 0)
			{
				this.StatusMessageCellPreview = "No rules changed this cell";
			}

			return (intCount > 0);
		}

		return false;
	}

	/// <summary>
	/// Empties the three lists and leaves the status message unchanged.
	/// </summary>
	public void ClearCell() 
	{
		this._viewOperationColumnRules.Clear();
		this._viewOperationRowRules.Clear();
		this._viewOperationCellRules.Clear();
	}
	#pragma warning restore S2583

	/// <summary>
	/// Null and empty input both clear the message.
	/// </summary>
	public void UpdateMessage(string cellMessage) 
	{
		if (String.IsNullOrEmpty(cellMessage))
		{
			this.StatusMessageCellPreview = String.Empty;
			return;
		}

		this.StatusMessageCellPreview = cellMessage;
	}

	/// <summary>
	/// Keeps HaveViewOperationColumnRules in step with the list's count.
	/// </summary>
	private void _viewOperationColumnRules_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		this.RaisePropertyChanged(nameof(this.HaveViewOperationColumnRules));	
	}

	private void _viewOperationRowRules_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		this.RaisePropertyChanged(nameof(this.HaveViewOperationRowRules));	
	}

	private void _viewOperationCellRules_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		this.RaisePropertyChanged(nameof(this.HaveViewOperationCellRules));	
	}
}
