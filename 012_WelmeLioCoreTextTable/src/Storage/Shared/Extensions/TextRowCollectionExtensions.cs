using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace WelmeLio.Core.TextTable.Storage.Shared.Extensions;

/// <summary>
/// Extensions for ITextRowCollection
/// </summary>
public static class TextRowCollectionExtensions
{
    /// <summary>
    /// Determine if index is valid within row collection
    /// </summary>
    /// <param name="rowCollection">source row collection</param>
    /// <param name="intIndex">index to check</param>
    /// <returns>true if valid</returns>
    public static bool IsIndexInRange(this ITextRowCollection rowCollection, int intIndex)
    {
        // Negative indexes are rejected explicitly as well as those at or past Count.
        return intIndex >= 0 && intIndex < rowCollection.Count;
    }
}
