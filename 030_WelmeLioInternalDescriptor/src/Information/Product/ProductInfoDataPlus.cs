/*
 * Describes the Data Plus product through IProductInfo with constant values; it matches Data Merge
 * except for the code, the name and both paths.
 */
using System.Windows.Media;
using WelmeLio.Internal.Descriptor.Helper;
using WelmeLio.Internal.Descriptor.Interface;
using WelmeLio.Internal.Descriptor.Properties;

namespace WelmeLio.Internal.Descriptor.Information.Product
{
    public class ProductInfoDataPlus : IProductInfo
    {
        public string Code => "DATA-PLUS";
        public string Name => "Garridor Data Plus";
        public string Description => "";
        /// <summary>
        /// Each read calls LoadImage again, since the getter is expression-bodied.
        /// </summary>
        public ImageSource Icon => ResourceHelper.LoadImage("PROD_DATA_TOOL");
        public string ProductPath => "GarridorDataPlus";
        public string OnlineHome => "Products/GarridorDataPlus";
    }
}
