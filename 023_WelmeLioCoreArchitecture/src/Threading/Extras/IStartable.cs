/*
 * Adds start, stop, restart and a settable Running to the startable status view.
 */
namespace WelmeLio.Core.Architecture.Threading.Extras
{
    public interface IStartable : IStartableStatus
    {
        new bool Running { get; set; }

        bool Start();

        void Stop();

        bool Restart();
    }
}
