namespace WelmeLio.Core.Text.Validation.Interfaces;

/// <summary>
/// An interface with the ability to act like a key-less message pool - then we can test the existence
/// of a message in the pool
/// </summary>
public interface IValueListContainer<T>
{
    //simple check contains
    bool Contains(T tItem);
}
