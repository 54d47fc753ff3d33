namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces
{
    using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

    /// <summary>
	/// Represents a policy for null column names.
	/// </summary>
	public interface IEmptyColumnNamePolicy
    {
		/// <summary>
		/// Retrieves the display name for the specified column.
		/// </summary>
		string DisplayName( Column column);
    }
}
