using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace WelmeLio.Core.WPFGUI.Enhancements.Behavior.HorizontalMouse
{
    /// <summary>
    /// WPF has no event for the horizontal wheel (tilt wheel, touch pad): this listens for the window
    /// message and raises MouseHorizontalWheel on the element under the mouse.
    /// </summary>
    public static class MouseHorizontalWheelEnabler
    {
        private const int WM_MOUSEHWHEEL = 0x020E;

        public static readonly RoutedEvent MouseHorizontalWheelEvent =
            EventManager.RegisterRoutedEvent("MouseHorizontalWheel", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MouseHorizontalWheelEnabler));

        private static readonly HashSet<IntPtr> _hookedWindows = new HashSet<IntPtr>();

        public static void AddMouseHorizontalWheelHandler(UIElement element, RoutedEventHandler handler)
        {
            // The window's message hook is added once; the element must already be shown in a window.
            if (PresentationSource.FromVisual(element) is HwndSource source && _hookedWindows.Add(source.Handle))
            {
                source.AddHook(WindowProc);
            }
            element.AddHandler(MouseHorizontalWheelEvent, handler);
        }

        public static void RemoveMouseHorizontalWheelHandler(UIElement element, RoutedEventHandler handler)
        {
            element.RemoveHandler(MouseHorizontalWheelEvent, handler);
        }

        private static IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_MOUSEHWHEEL && Mouse.DirectlyOver != null)
            {
                // The high word of wParam is the signed distance turned, positive to the right.
                int delta = (short)((wParam.ToInt64() >> 16) & 0xFFFF);
                var args = new MouseHorizontalWheelEventArgs(Mouse.PrimaryDevice, Environment.TickCount, delta)
                {
                    RoutedEvent = MouseHorizontalWheelEvent
                };
                Mouse.DirectlyOver.RaiseEvent(args);
                handled = args.Handled;
            }
            return IntPtr.Zero;
        }
    }
}
