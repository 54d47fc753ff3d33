/*
 * Describes one product as fixed IProductInfo values. FetchMessages shows it as a MessageDisplay,
 * with Name as the title and Description as the message, unless "LINKR" is excluded by the caller.
 */
using System.Windows.Media;
using WelmeLio.Internal.Descriptor.Helper;
using WelmeLio.Internal.Descriptor.Interface;
using WelmeLio.Internal.Descriptor.Properties;

namespace WelmeLio.Internal.Descriptor.Information.Product
{
    public class ProductInfoWEBLynx : IProductInfo
    {
        /// <summary>
        /// FetchMessages builds this product's link from the code, giving
        /// "&lt;%MakeProductLink('LINKR','Home')%&gt;" before resolution.
        /// </summary>
        public string Code => "LINKR";
        public string Name => "Garridor WebLynx";
        public string Description => "A utility to store 100's or 1000's of web links. With automatic filing, perfect for organizing and consolidating link collections, and for Internet-based research.";
        public ImageSource Icon => ResourceHelper.LoadImage("PROD_LINKR");
        public string ProductPath => $"GarridorWEBLynx";
        public string OnlineHome => "Products/GarridorWEBLynx";
    }
}
