/*
 * Describes one product as fixed IProductInfo values. FetchMessages shows it with its Name,
 * Description and icon as a MessageDisplay.
 */
using System.Windows.Media;
using WelmeLio.Internal.Descriptor.Helper;
using WelmeLio.Internal.Descriptor.Interface;
using WelmeLio.Internal.Descriptor.Properties;

namespace WelmeLio.Internal.Descriptor.Information.Product
{
    public class ProductInfoRenamer : IProductInfo
    {
        /// <summary>
        /// Passing "RENAM" as productCodeExclude leaves this product out of the entries
        /// FetchMessages returns.
        /// </summary>
        public string Code => "RENAM";
        public string Name => "Garridor Renamer";
        public string Description => "A powerful tool for renaming many files in one go, using rules like search/replace and MP3/image tags.";
        public ImageSource Icon => ResourceHelper.LoadImage("PROD_RENAM");
        public string ProductPath => $"GarridorRenamer";
        public string OnlineHome => "Products/GarridorRenamer";
    }
}
