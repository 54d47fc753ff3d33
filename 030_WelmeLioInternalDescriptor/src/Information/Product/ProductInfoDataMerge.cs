/*
 * Describes one product through IProductInfo as fixed values: a code, a display name, an empty
 * description, an icon, a product path and an online home path.
 */
using System.Windows.Media;
using WelmeLio.Internal.Descriptor.Helper;
using WelmeLio.Internal.Descriptor.Interface;
using WelmeLio.Internal.Descriptor.Properties;

namespace WelmeLio.Internal.Descriptor.Information.Product
{
    public class ProductInfoDataMerge : IProductInfo
    {
        public string Code => "DATA-MERGE";
        public string Name => "Garridor Data Merge";
        public string Description => "";
        /// <summary>
        /// Expression-bodied, so LoadImage runs on each read; the resource key is shared with Data
        /// Plus.
        /// </summary>
        public ImageSource Icon => ResourceHelper.LoadImage("PROD_DATA_TOOL");
        public string ProductPath => "GarridorDataMerge";
        public string OnlineHome => "Products/GarridorDataMerge";
    }
}
