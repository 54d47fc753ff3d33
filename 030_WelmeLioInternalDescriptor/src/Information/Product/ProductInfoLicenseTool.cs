/*
 * Describes one product as fixed IProductInfo values. FetchMessages never shows it, since
 * "UTIL-LIC" is always excluded, but uses this type as the argument to both
 * AddFromContainingAssembly calls.
 */
using System.Windows.Media;
using WelmeLio.Internal.Descriptor.Helper;
using WelmeLio.Internal.Descriptor.Interface;
using WelmeLio.Internal.Descriptor.Properties;

namespace WelmeLio.Internal.Descriptor.Information.Product
{
    public class ProductInfoLicenseTool : IProductInfo
    {
        public string Code => "UTIL-LIC";
        public string Name => "Garridor License Tool";
        public string Description => "A utility to help with licensing issues.";
        public ImageSource Icon => ResourceHelper.LoadImage("PROD_UTIL_LIC");
        public string ProductPath => $"GarridorLicenseTool";
        public string OnlineHome => "Products/GarridorLicenseTool";
    }
}
