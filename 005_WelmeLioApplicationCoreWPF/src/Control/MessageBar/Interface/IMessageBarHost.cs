/*
 * Contract for a message bar's host: it exposes the application's environment, facilities, product
 * and license services, and lets the bar ask to be closed.
 */
using WelmeLio.ApplicationCore.Boot.Interfaces;

namespace WelmeLio.ApplicationCore.WPF.Control.MessageBar.Interface
{
    public interface IMessageBarHost
    {
        IAppEnvironmentService AppEnvironment { get; }

        IAppFacilitiesService AppFacilities { get; }

        IAppProductService AppProduct { get; }

        IAppLicenseService AppLicenses { get; }

        void CloseMessageBar();
    }
}
