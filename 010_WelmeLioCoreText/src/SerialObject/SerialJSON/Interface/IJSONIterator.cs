using WelmeLio.Core.Text.SerialObject.SerialJSON.Input;

namespace WelmeLio.Core.Text.SerialObject.SerialJSON.Interface;

/// <summary>
/// Interface to the iterator given at raw node output from JSON reader
/// </summary>
public interface IJSONIterator
{
    /// <summary>
    /// Current node and its nesting depth in the JSON being read.
    /// </summary>
    Node Node
    {
        get;
    }

    int Depth
    {
        get;
    }
}
