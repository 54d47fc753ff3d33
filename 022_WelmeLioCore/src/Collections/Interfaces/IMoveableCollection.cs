namespace WelmeLio.Core.Collections.Interfaces;

/// <summary>
/// Interface to allow movement of items within a collection
/// </summary>
/// <typeparam name="T"></typeparam>
public interface IMoveableCollection<T>
{
    /// <summary>
    /// Move Position of Item to another a index.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="intIndexTo"></param>
	/// <returns>True : If move was successful</returns>
    bool MoveTo(T item, int intIndexTo);

    /// <summary>
    /// Move Position of Item from index to another a index.
    /// </summary>
    /// <param name="intIndexFrom"></param>
    /// <param name="intIndexTo"></param>
	/// <returns>True : If move was successful</returns>
    bool MoveTo(int intIndexFrom, int intIndexTo);

    /// <summary>
    /// Move Position of Item by Amount of Relevance to Item
    /// </summary>
    /// <param name="item"></param>
    /// <param name="intAmount"></param>
	/// <returns>True : If move was successful</returns>
    bool MoveItem(T item, int intAmount);

    /// <summary>
    /// Move Position of Item by Amount of Relevance to Item
    /// </summary>
    /// <param name="intIndexFrom"></param>
    /// <param name="intAmount"></param>
	/// <returns>True : If move was successful</returns>
    bool MoveItem(int intIndexFrom, int intAmount);
}
