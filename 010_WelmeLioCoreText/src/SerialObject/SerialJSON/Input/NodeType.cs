namespace WelmeLio.Core.Text.SerialObject.SerialJSON.Input;

/// <summary>
/// What type of node an identifier indicates
/// </summary>
public enum NodeType
{
    /// <summary>
    /// Order is relevant if the values are stored or compared as numbers.
    /// </summary>
    EnterObject, ExitObject, EnterArray, ExitArray, Directive, Name, Value, None
}
