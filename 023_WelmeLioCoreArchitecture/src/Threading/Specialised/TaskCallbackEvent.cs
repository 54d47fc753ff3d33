/*
 * Callback signature that receives a TaskCallback update.
 */
namespace WelmeLio.Core.Architecture.Threading.Specialised
{
    public delegate void TaskCallbackDelegate(TaskCallback tskUpdate);
}
