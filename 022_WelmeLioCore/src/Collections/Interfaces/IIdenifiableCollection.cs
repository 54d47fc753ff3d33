namespace WelmeLio.Core.Collections.Interfaces;

/// <summary>
/// Interface to allow look up of ID values
/// </summary>
/// <typeparam name="TID"></typeparam>
/// <typeparam name="T"></typeparam>
public interface IIdenifiableCollection<TID, T> where T : IIdenifiable<TID>
{

    /// <summary>
    /// Check if Object is within Collection and return its index
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    int GetIndex(T value);
    
    /// <summary>
    /// Check if ID is within Collection and return the index of its owner
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    int GetIndexByID(TID value);
}
