using System;

namespace WelmeLio.Windows.COMWrapper.Excel
{
    public class Instance
    {
        /// <summary>
        /// Create an instance of the Excel COM object if available.  The returned object is a Proxy type that accepts late binding of methods and properties on the object.
        /// </summary>
        /// <returns>Excel.Application type that is a Proxy type to the running Excel instance</returns>
        public static COMObjects.Excel.Application Create()
        {
            // GetTypeFromProgID returns null rather than throwing when the ProgID is not
            // registered, so a missing install ends up returning null.
            Type applicationType = Shared.ComHelpers.GetTypeFromProgID("Excel.Application");
            if(applicationType != null)
            {
                object instance = Activator.CreateInstance(applicationType);
                // The "as" cast yields null instead of throwing if the proxy is not the requested
                // type.
                return COMProxy.Wrap(instance, typeof(COMObjects.Excel.Application)) as COMObjects.Excel.Application;
            }
            return null;
        }

        /// <summary>
        /// Confirm if the Excel COM object is available on the system
        /// </summary>
        /// <returns>True if an Excel instance can be created.</returns>
        public static bool IsAvailable()
        {
            Type applicationType = Shared.ComHelpers.GetTypeFromProgID("Excel.Application");
            return applicationType != null && applicationType.IsCOMObject;
        }
    }
}
