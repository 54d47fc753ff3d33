/*
 * Execution stages; AsyncStart is set to zero, so it is the default value.
 */
namespace DataCompare.WPFGUI.Messages.Constant
{
    public enum ExecutionType
    {
        AsyncStart = 0,
        Start,
        Complete,
        AsyncComplete
    }
}
