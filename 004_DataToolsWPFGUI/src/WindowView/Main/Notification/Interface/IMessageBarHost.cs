/*
 * Host for the message bar. It gives the bar access to the application environment, facilities,
 * product, license and resource services, and lets the bar close itself.
 */
using DataTools.WPFGUI.Contract;
using WelmeLio.ApplicationCore.Boot.Interfaces;

namespace DataTools.WPFGUI.WindowView.Main.Notification.Interface
{
  public interface IMessageBarHost
  {
    IAppEnvironmentService    AppEnvironment  { get; }
    IAppFacilitiesService     AppFacilities   { get; }
    IAppProductService        AppProduct      { get; }
    IAppLicenseService        AppLicenses     { get; }
    IDataToolsResourceService ResourceService { get; }

    void CloseMessageBar();
  }
}
