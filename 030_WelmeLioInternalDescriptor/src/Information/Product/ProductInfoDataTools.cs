/*
 * Describes one product as fixed IProductInfo values. FetchMessages never shows it, because
 * "DATA-TOOLS" is always in its product exclusion set.
 */
using System.Windows.Media;
using WelmeLio.Internal.Descriptor.Helper;
using WelmeLio.Internal.Descriptor.Interface;
using WelmeLio.Internal.Descriptor.Properties;

namespace WelmeLio.Internal.Descriptor.Information.Product
{
    public class ProductInfoDataTools : IProductInfo
    {
        public string Code => "DATA-TOOLS";
        public string Name => "Garridor Data Tools";
        public string Description => "";
        /// <summary>
        /// Each read of Icon calls ResourceHelper.LoadImage again, because the property is
        /// expression-bodied.
        /// </summary>
        public ImageSource Icon => ResourceHelper.LoadImage("PROD_DATA_TOOL");
        public string ProductPath => $"GarridorDataTools";
        public string OnlineHome => "Products/GarridorDataTools";
    }
}
