/*
 * Extension methods for WPF windows: one picks a licensing banner for a window from the
 * application's license mode, and the other applies a fixed width and height. The banner method
 * works only on windows that implement IBannerWindow and gets its license service from the caller
 * or, failing that, from the application's service container.
 */
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Helper;
using WelmeLio.ApplicationCore.WPF.Banner;
using WelmeLio.ApplicationCore.WPF.Banner.Helper;
using WelmeLio.ApplicationCore.WPF.Banner.Interfaces;
using WelmeLio.ApplicationCore.WPF.Banner.View;
using Constants = WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;
using WelmeLio.Core.Architecture.EntityRelationship;
using System.Windows;

namespace WelmeLio.ApplicationCore.WPF.Helper
{
    /// <summary>
    /// A helper class for <see cref="Window"/>
    /// </summary>
    public static class WindowHelper
    {
        /// <summary>
        /// Check if the window is using banner
        /// </summary>
        /// <param name="window"></param>
        public static void CheckWindowBanner(this Window window, Boot.Interfaces.IAppLicenseService licenseService)
        {
            // Windows that do not implement IBannerWindow return with no change, even when a
            // license service is given.
            if (window is IBannerWindow)
            {
                if (licenseService == null)
                {
                    // A null argument falls back to the service container; if that also yields
                    // null, the window is left as it is.
                    licenseService = ApplicationInstance.Current.Services.Locate<Boot.Interfaces.IAppLicenseService>();
                }

                if (licenseService != null)
                {
                    // Free, Evaluation and Lite each inject their own panel type, and any other
                    // mode calls RemoveBanner instead.
                    switch (licenseService.ApplicationMode)
                    {
                        case Constants.ApplicationMode.Free:
                            BannerHelper.InjectBanner<PanelBannerFree>(window);
                            break;
                        case Constants.ApplicationMode.Evaluation:
                            BannerHelper.InjectBanner<PanelBannerEval>(window);
                            break;
                        case Constants.ApplicationMode.Lite:
                            BannerHelper.InjectBanner<PanelBannerLite>(window);
                            break;
                        default:
                            BannerHelper.RemoveBanner(window);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Set the dimension of window to demo size.
        /// </summary>
        /// <param name="window"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public static void SetToDemoSize(this Window window, int width, int height)
        {
            // The int arguments convert implicitly to the double properties, and the code does no
            // range check of its own.
            window.Width = width;
            window.Height = height;
        }

    }
}
