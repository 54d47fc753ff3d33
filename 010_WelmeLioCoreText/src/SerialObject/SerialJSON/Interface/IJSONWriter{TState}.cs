namespace WelmeLio.Core.Text.SerialObject.SerialJSON.Interface;

/// <summary>
/// Extension of IJSONWriter with a state match it close to the JSONReader
/// </summary>
public interface IJSONWriter<out TState> : IJSONWriter
{
    TState State
    {
        get;
    }
}
