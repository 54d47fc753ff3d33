/*
 * Adds the typed input parameter and a settable result to the progress monitor.
 */
namespace WelmeLio.Core.Architecture.Interface
{
    public interface IMonitor<TParameter, TResult> : IMonitor
    {
        TParameter Parameter { get; }
        TResult Result { get; set; }
    }
}
