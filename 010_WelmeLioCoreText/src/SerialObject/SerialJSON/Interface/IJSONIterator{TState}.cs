namespace WelmeLio.Core.Text.SerialObject.SerialJSON.Interface;

/// <summary>
/// Extension of IJSONIterator with a state match it close to the JSONReader
/// </summary>
public interface IJSONIterator<out TState> : IJSONIterator
{
    TState State
    {
        get;
    }
}
