namespace WelmeLio.Core.Collections
{
/// <summary>
/// The kind of change reported by ListChangedEventArgs.
/// </summary>
public enum ListChangeType
{
    Added,
    Removed,
    Changed,
    Moved,
    Reset
}
}
