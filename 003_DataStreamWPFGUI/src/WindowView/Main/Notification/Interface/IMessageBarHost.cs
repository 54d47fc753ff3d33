/*
 * Contract for whatever hosts the message bar, supplying the application environment, facilities,
 * product, license and resource services it reads, and a method to close the bar.
 */
using DataStream.WPFGUI.Contract;
using WelmeLio.ApplicationCore.Boot.Interfaces;

namespace DataStream.WPFGUI.WindowView.Main.Notification.Interface
{
    public interface IMessageBarHost
    { 
        IAppEnvironmentService AppEnvironment { get; }

        IAppFacilitiesService AppFacilities { get; }

        IAppProductService AppProduct { get; }

        IAppLicenseService AppLicenses { get; }

        /// <summary>
        /// Provides centralised resouces services
        /// </summary>
        IDataStreamResourceService ResourceService { get; }


        void CloseMessageBar();
    }
}
