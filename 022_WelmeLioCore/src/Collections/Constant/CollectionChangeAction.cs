/*
 * Lists the kinds of change that collection change event args report through ChangeAction.
 */
namespace WelmeLio.Core.Collections.Constant;

public enum CollectionChangeAction
{
    Added,
    Changed,
    Removing,
    Removed,
    Moving,
    Moved,
    Reseting,
    Reset
}
