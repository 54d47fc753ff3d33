using WelmeLio.Core.Architecture.Threading.Specialised;

namespace WelmeLio.ApplicationCore.Common.Maintenance
{
    /// <summary>
    /// Derives new interface for handling types to the maintenance system
    /// </summary>
    public abstract class MaintenanceTask : TaskSimple
    {
        /// <summary>
        /// Protected so that only derived task types can be created.
        /// </summary>
        protected MaintenanceTask()
        {
        }
    }
}
