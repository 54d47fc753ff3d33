/*
 * Adds, detects, removes and updates a bottom-docked banner control in a window, always working on
 * the first DockPanel among the window's logical children and finding the banner by a fixed
 * element name. InjectBanner clears any control with that name before inserting a new T, and
 * UpdateBannerMessage reaches the banner through its DataContext, which must implement
 * IMessageBanner for the text to change.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using WelmeLio.ApplicationCore.WPF.Banner.Interfaces;
using WelmeLio.Core.WPFGUI.Extensions;

namespace WelmeLio.ApplicationCore.WPF.Banner.Helper
{
  public static class BannerHelper
  {
    private const string BANNER_NAME = "_valmemexPanelBanner";

    public static bool InjectBanner<T>(Window windowTarget) where T : UserControl, new()
    {
      var logicical = windowTarget.FindFirstLogicalChild<DockPanel>();
      if (logicical != null)
      {
        T child = logicical.FindChild<T>(BANNER_NAME);
        // When a T with the banner name is already present, or the window has no DockPanel,
        // nothing changes and false is returned.
        if (child == null)
        {
          // Find Last Docked Toolbar 
          int idx = 0;
          int last = -1;

          // Clear any old banner if exist
          RemoveBanner(windowTarget);

          // The banner goes right after the last bottom-docked child so it sits above existing
          // bottom bars; with none it goes first, at the window's bottom edge, so the last child still fills.
          for (; idx < logicical.Children.Count; idx++)
          {
            if (DockPanel.GetDock(logicical.Children[idx]) == Dock.Bottom)
              last = idx + 1;
          }

          // For children docked Top, Bottom, Left, the Bottom child at index 1 gives last = 2, so
          // the banner is inserted at index 2; two bottom children at indexes 1 and 2 give 3.
          if (last == -1)
            last = 0;

          child = new T
          {
            Name = BANNER_NAME,
            Height = 65,
            Margin = new Thickness(0)
          };

          DockPanel.SetDock(child, Dock.Bottom);
          logicical.Children.Insert(last, child);

          return true;
        }
      }

      return false;
    }

    public static bool HaveBanner<T>(Window windowTarget) where T : UserControl, new()
    {
      var logicical = windowTarget.FindFirstLogicalChild<DockPanel>();
      if ((logicical != null) && (logicical.FindChild<T>(BANNER_NAME) != null))
        return true;

      return false;
    }

    public static bool RemoveBanner(Window windowTarget)
    {
      var logicical = windowTarget.FindFirstLogicalChild<DockPanel>();
      if (logicical != null)
      {
        var oldBanner = logicical.FindChild<UserControl>(BANNER_NAME);
        if (oldBanner != null)
        {
          logicical.Children.Remove(oldBanner);
        }
        // Reports true whenever a DockPanel exists, even if there was no banner to remove.
        return true;
      }

      return false;
    }

    public static bool UpdateBannerMessage(Window windowTarget, string newMessage)
    {
      // A null window or one without a DockPanel returns false.
      var logicical = windowTarget?.FindFirstLogicalChild<DockPanel>();
      if (logicical != null)
      {
        var oldBanner = logicical.FindChild<UserControl>(BANNER_NAME);
        if (oldBanner != null)
        {
          // The message is set only when the banner's DataContext implements IMessageBanner;
          // otherwise the call still returns true.
          if (oldBanner.DataContext is IMessageBanner banner)
          {
            banner.LiteMessage = newMessage;
          }
        }
        return true;
      }

      return false;
    }
  }
}
