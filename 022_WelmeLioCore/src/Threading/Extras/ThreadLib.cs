/*
 * Declares the handler signature for thread error events carrying ThreadErrorEventArgs.
 */
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Logging.Components;

namespace WelmeLio.Core.Threading.Extras
{
    public delegate void ThreadErrorEventHandler(object sender, ThreadErrorEventArgs e);               
}
