using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace WelmeLio.Core.TextTable.Storage.Shared.Extensions;

/// <summary>
/// Extensions for column manipulation
/// </summary>
public static class ColumnExtensions
{
    /// <summary>
    /// Get effective column name
    /// </summary>
    /// <param name="colSource">source column</param>
    /// <returns>column name or column ordinal</returns>
    public static string DisplayName(this IDataColumn colSource)
    {
        // A null column yields a placeholder instead of throwing, so this is usable in messages.
        if (colSource == null)
        {
            return "???";
        }

        // Unnamed columns show a 1-based ordinal, so ordinal 0 displays as "[1]".
        return string.IsNullOrEmpty(colSource.Name) ? $"[{colSource.Ordinal + 1}]" : colSource.Name;
    }
}
