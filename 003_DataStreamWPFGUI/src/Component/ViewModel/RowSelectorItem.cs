namespace DataStream.WPFGUI.Component.ViewModel
{
	using WelmeLio.Core.Common;

	using DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Shared;

	/// <summary>
	/// Item that links to a row selector.
	/// </summary>
	public class RowSelectorItem : NotificationObject
	{
		/// <summary>
		/// Stores the ID of the linked row selector.
		/// </summary>
		private System.Guid _selectorID;

		/// <summary>
		/// Stores the name of the linked row selector.
		/// </summary>
		private string _selectorName;

		/// <summary>
		/// Initializes a new instance of the <see cref="RowSelectorItem"/> class.
		/// </summary>
		/// <param name="rowSelector">The row selector.</param>
		public RowSelectorItem(RuleSelectionRow_Base rowSelector)
		{
			// ID and name are copied once; later renames of the selector do not reach this item
			// unless the properties are set again.
			this._selectorID = rowSelector.ID;
			this._selectorName = rowSelector.Name;
		}

		/// <summary>
		/// Gets or sets the ID of the linked row selector.
		/// </summary>
		public System.Guid SelectorID
		{
			get { return this._selectorID; }
			// Raises a change notice so bound lists refresh when the link is pointed at another
			// selector.
			set { this.SetAndNotify(ref this._selectorID, value, nameof(this.SelectorID)); }
		}

		/// <summary>
		/// Gets or sets the name of the linked row selector.
		/// </summary>
		public string SelectorName
		{
			get { return this._selectorName; }
			set { this.SetAndNotify(ref this._selectorName, value, nameof(this.SelectorName)); }
		}
	}
}
