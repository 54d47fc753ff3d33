/*
 * Builds a list of known external products and looks up the installed executable for each one in
 * the Windows uninstall registry entries. Execute creates the product descriptors from the
 * assembly that defines ProductInfoLicenseTool and copies each into an ExternalProductInfo.
 * FindExecutable hands the product name to GetAppPath, which searches four registry views in turn.
 * FindProductSubKey picks the matching uninstall entry, and GetProductPath reads its DisplayIcon
 * value as the executable path. The list is placed on the monitor's Result, which Execute sets on
 * every run.
 */
using Microsoft.Win32;
using WelmeLio.ApplicationCore.Boot.Model;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Internal.Descriptor.Collection;
using WelmeLio.Internal.Descriptor.Information;
using WelmeLio.Internal.Descriptor.Interface;
using System;
using System.Collections.Generic;

namespace WelmeLio.ApplicationCore.Boot.Action
{
    public class AsyncLocateExternalProductsParams
    {
    }

    public class AsyncLocateExternalProductsResult
    {
        // This contains found external products
        public IList<ExternalProductInfo> ExternalProducts { get; set; }
    }

    public class AsyncLocateExternalProducts : IAsynAction<AsyncLocateExternalProductsParams, AsyncLocateExternalProductsResult>
    {
        /// <summary>
        /// Relative path searched under each hive; it is opened read-only through OpenSubKey.
        /// </summary>
        const string REG_UNINSTALL_PATH = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        #region IAsyncAction Operations

        public void Initialise(Monitor<AsyncLocateExternalProductsParams, AsyncLocateExternalProductsResult> monitor)
        {
        }

        /// <summary>
        /// Any exception thrown while building the list is swallowed, so Result then holds only the
        /// products added before the failure. If the very first descriptor fails, Result holds an
        /// empty list.
        /// </summary>
        public void Execute(Monitor<AsyncLocateExternalProductsParams, AsyncLocateExternalProductsResult> monitor)
        {
            IList<ExternalProductInfo> lstExternalProducts;

            lstExternalProducts = new List<ExternalProductInfo>();

            // Gather a list of known external products.
            try
            {
                ProductInfoCollection lstExt = new ProductInfoCollection();

                lstExt.AddFromContainingAssembly(typeof(ProductInfoLicenseTool));

                foreach (IProductInfo info in lstExt)
                {
                    ExternalProductInfo html = new ExternalProductInfo() { Code = info.Code, Name = info.Name, Description = info.Description, Icon = info.Icon, ProductPath = info.ProductPath, OnlineHome = info.OnlineHome };

                    // An empty string here means no uninstall entry or no DisplayIcon value was
                    // found in any of the four views.
                    html.ExePath = this.FindExecutable(info);
                    lstExternalProducts.Add(html);
                }
            }

            catch { }

            monitor.Result = new AsyncLocateExternalProductsResult() { ExternalProducts = lstExternalProducts };
        }

        public void Abandon()
        {

        }

        #endregion IAsyncAction Operations

        #region Helper Methods

        string FindExecutable(IProductInfo productInfo)
        {
            return GetAppPath(productInfo.Name);
        }

        /// <summary>
        /// The views are tried in a fixed order: machine 64-bit, machine 32-bit, user 64-bit, user
        /// 32-bit. The first non-empty path wins, and an empty string is returned if none has one.
        /// A using block on a null key is allowed and skips Dispose, so a missing entry simply
        /// falls through to the next view.
        /// </summary>
        string GetAppPath(string productName)
        {
            using (var rootKey = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                using (var _productSubKey = FindProductSubKey(rootKey, productName))
                {
                    var loc = GetProductPath(_productSubKey);
                    if (!string.IsNullOrEmpty(loc))
                        return loc;
                }
            }

            using (var rootKey = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                using (var _productSubKey = FindProductSubKey(rootKey, productName))
                {
                    var loc = GetProductPath(_productSubKey);
                    if (!string.IsNullOrEmpty(loc))
                        return loc;
                }
            }

            using (var rootKey = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser, RegistryView.Registry64))
            {
                using (var _productSubKey = FindProductSubKey(rootKey, productName))
                {
                    var loc = GetProductPath(_productSubKey);
                    if (!string.IsNullOrEmpty(loc))
                        return loc;
                }
            }

            using (var rootKey = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser, RegistryView.Registry32))
            {
                using (var _productSubKey = FindProductSubKey(rootKey, productName))
                {
                    var loc = GetProductPath(_productSubKey);
                    if (!string.IsNullOrEmpty(loc))
                        return loc;
                }
            }

            return string.Empty;
        }
        /// <summary>
        /// Returns the first subkey whose name starts with the product name, ignoring case. For the
        /// name "Tool", an entry named "Toolbox" also matches if the registry lists it first.
        /// Returns null if the uninstall key or a matching entry is missing. The caller disposes
        /// the returned key.
        /// </summary>
        private RegistryKey FindProductSubKey(RegistryKey rootKey, string productName)
        {
            using (RegistryKey regLibrary = rootKey.OpenSubKey(REG_UNINSTALL_PATH))
            {
                if (regLibrary == null)
                {
                    return null;
                }
                var keyNames = regLibrary.GetSubKeyNames();

                for (int i = 0; i < keyNames.Length; i++)
                {
                    if (keyNames[i].StartsWith(productName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return regLibrary.OpenSubKey(keyNames[i]);
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Worked example: the value "C:\App\app.exe",0 has its last comma before 0, and 0 parses
        /// as an integer, so the suffix is cut. Trimming the quotes then gives C:\App\app.exe. A
        /// comma at position 0, or text after the comma that is not an integer, leaves the value
        /// intact apart from the trims.
        /// </summary>
        private string GetProductPath(RegistryKey productKey)
        {
            if (productKey == null)
            {
                return null;
            }

            // DisplayIcon may carry an icon index suffix such as ",0" and surrounding quotes; both
            // are removed to give the executable path.
            string icon = productKey.GetValue("DisplayIcon", string.Empty) as string;
            if (string.IsNullOrEmpty(icon))
                return icon;
            int comma = icon.LastIndexOf(',');
            int iconIndex;
            if (comma > 0 && int.TryParse(icon.Substring(comma + 1).Trim(), out iconIndex))
                icon = icon.Substring(0, comma);
            return icon.Trim().Trim('"');
        }
        #endregion Helper Methods
    }
}
