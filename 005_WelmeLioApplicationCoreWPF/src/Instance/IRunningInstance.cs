/*
 * Contract for starting a new instance with a given RemoteCommand.
 */
namespace WelmeLio.ApplicationCore.WPF.Instance
{
    internal interface IRunningInstance
    {
        void StartNewInstance(RemoteCommand remoteCommand);
    }
}
