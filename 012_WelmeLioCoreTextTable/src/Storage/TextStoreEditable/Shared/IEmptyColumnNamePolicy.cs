/*
 * Declares a single-method contract that turns a Column into a display string.
 */
namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Shared
{
    public interface IEmptyColumnNamePolicy
    {
        string DisplayName(Column column);
    }
}
