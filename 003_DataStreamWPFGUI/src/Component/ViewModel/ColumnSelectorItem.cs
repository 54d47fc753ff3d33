namespace DataStream.WPFGUI.Component.ViewModel
{
	using WelmeLio.Core.Common;
	using DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Shared;

	/// <summary>
	/// Item that links to a column selector.
	/// </summary>
	public class ColumnSelectorItem : NotificationObject
	{
		/// <summary>
		/// Stores the ID of the linked column selector.
		/// </summary>
		private System.Guid _selectorID;

		/// <summary>
		/// Stores the name of the linked column selector.
		/// </summary>
		private string _selectorName;

		/// <summary>
		/// Initializes a new instance of the <see cref="ColumnSelectorItem"/> class.
		/// </summary>
		/// <param name="rowSelector">The row selector.</param>
		public ColumnSelectorItem(RuleSelectionColumn_Base rowSelector)
		{
			// ID and name are copied once; later changes to the selector do not reach this item
			// unless the properties are set again.
			this._selectorID = rowSelector.ID;
			this._selectorName = rowSelector.Name;
		}

		/// <summary>
		/// Gets or sets the ID of the linked column selector.
		/// </summary>
		public System.Guid SelectorID
		{
			get { return this._selectorID; }
			// Raises a change notice so bound lists refresh when the link is pointed at another
			// selector.
			set { this.SetAndNotify(ref this._selectorID, value, nameof(this.SelectorID)); }
		}

		/// <summary>
		/// Gets or sets the name of the linked column selector.
		/// </summary>
		public string SelectorName
		{
			get { return this._selectorName; }
			set { this.SetAndNotify(ref this._selectorName, value, nameof(this.SelectorName)); }
		}
	}
}
