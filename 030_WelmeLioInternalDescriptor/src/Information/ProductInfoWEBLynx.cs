using WelmeLio.Internal.Descriptor.Helper;
using WelmeLio.Internal.Descriptor.Interface;
using System.Windows.Media;

namespace WelmeLio.Internal.Descriptor.Information
{
    /// <summary>
    /// Describes the web links product. Its Code is LINKR, unlike its class and folder names, so
    /// lookups must use that value. Code must stay unique ignoring case. Icon is null if the
    /// resource fails to load.
    /// </summary>
    public class ProductInfoWEBLynx : IProductInfo
    {

        /// <summary>
        /// Unique Product Code
        /// </summary>
        public string Code { get { return "LINKR"; } }

        /// <summary>
        /// Talking Name of the Product
        /// </summary>
        public string Name { get { return "Garridor WebLynx"; } }

        /// <summary>
        /// Description shown on menu/about
        /// </summary>
        public string Description { get { return "A utility to store 100's or 1000's of web links. With automatic filing, perfect for organizing and consolidating link collections, and for Internet-based research."; } }

        /// <summary>
        /// Icon
        /// </summary>
        public ImageSource Icon { get { return ResourceHelper.LoadImage("globe-edit-filled");  } }

        /// <summary>
        /// The directory of the product on the file system.
        /// </summary>
        public string ProductPath { get { return "GarridorWEBLynx"; } }

        /// <summary>
        /// The homepage of the product
        /// </summary>
        public string OnlineHome { get { return "Products/GarridorWEBLynx"; } }
    }
}
