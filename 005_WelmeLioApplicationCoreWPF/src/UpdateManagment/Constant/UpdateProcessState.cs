/*
 * Names the phases an update process can report, backed by int values.
 */
namespace WelmeLio.ApplicationCore.WPF.UpdateManagment.Constant
{
    public enum UpdateProcessState : int
    {
        Started = 0,
        Stopped = 1,
        Error = 2,
    }
}
