/*
 * Handler signature for thread error notifications carrying ThreadErrorEventArgs.
 */
namespace WelmeLio.Core.Architecture.Threading.Extras
{
    public delegate void ThreadErrorEventHandler(object sender, ThreadErrorEventArgs e);
}
