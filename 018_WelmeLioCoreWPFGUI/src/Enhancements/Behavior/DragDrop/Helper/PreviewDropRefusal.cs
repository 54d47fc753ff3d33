/*
 * Turns off drop-target registration on a hosted document through COM. It asks the document's
 * service provider for an object matching two fixed GUIDs, then sets that object's
 * RegisterAsDropTarget property to false by late-bound reflection. An object that lacks the
 * service-provider interface, or a failed query, leaves everything unchanged.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace WelmeLio.Core.WPFGUI.Enhancements.Behavior.DragDrop.Helper
{
    public static class PreviewDropRefusal
    {
        /// <summary>
        /// Closes a browser target, in case of the web-browser, by accessing the COM-behavior-target and de-registering it for drag and drop.
        /// <para><a href="http://stackoverflow.com/a/21307777/37714">http://stackoverflow.com/a/21307777/37714</a></para>
        /// </summary>
        /// <param name="document"></param>
        public static void CloseBrowserTarget(object document)
        {
            if (document is not INativeServiceProvider nativeServiceProvider)
                return;

            var browserService = _browserService;
            var browserDrop = _browserDrop;
            var instance = IntPtr.Zero;

            // A nonzero HRESULT or a null pointer means the service is not available. Returning
            // here means no pointer is released that was never obtained.
            if (nativeServiceProvider.QueryService(ref browserService, ref browserDrop, out instance) != 0 || instance == IntPtr.Zero)
                return;

            try
            {
                var browser = Marshal.GetObjectForIUnknown(instance);
                browser.GetType().InvokeMember("RegisterAsDropTarget", BindingFlags.SetProperty, null, browser, new object[] { false });
            }
            finally
            {
                // Release balances the reference that QueryService returned, even if the property
                // call throws.
                Marshal.Release(instance);
            }
        }

        private static readonly Guid _browserService = new("0002DF05-0000-0000-C000-000000000046");
        private static readonly Guid _browserDrop = new("D30C1661-CDAF-11d0-8A3E-00C04FC9E26E");

        [ComImport]
        [Guid("6D5140C1-7436-11CE-8034-00AA006009FA")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface INativeServiceProvider
        {
            [PreserveSig]
            int QueryService(
                ref Guid service,
                ref Guid iid,
                out IntPtr instance);
        }
    }
}
