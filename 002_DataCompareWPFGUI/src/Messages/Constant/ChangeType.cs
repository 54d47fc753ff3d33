/*
 * Stages of a change: before it happens, after it happens, and on load.
 */
namespace DataCompare.WPFGUI.Messages.Constant
{
    public enum ChangeType
    {
        Changing,
        Changed,
        Loaded,
    }
}
