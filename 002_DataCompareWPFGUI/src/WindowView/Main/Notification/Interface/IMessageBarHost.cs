/*
 * Contract for the host of a message bar: it supplies the environment, facilities, product,
 * license and resource services, and a way to close the bar.
 */
using WelmeLio.ApplicationCore.Boot.Interfaces;
using DataCompare.WPFGUI.Contract;

namespace DataCompare.WPFGUI.WindowView.Main.Notification.Interface
{
    public interface IMessageBarHost
    {
        IAppEnvironmentService AppEnvironment { get; }
        IAppFacilitiesService AppFacilities { get; }
        IAppProductService AppProduct { get; }
        IAppLicenseService AppLicenses { get; }
        IDataCompareResourceService ResourceService { get; }

        void CloseMessageBar();
    }
}
