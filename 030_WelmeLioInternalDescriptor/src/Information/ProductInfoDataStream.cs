using WelmeLio.Internal.Descriptor.Helper;
using WelmeLio.Internal.Descriptor.Interface;
using System.Windows.Media;

namespace WelmeLio.Internal.Descriptor.Information
{
    /// <summary>
    /// Describes the data stream product. Its Code is DATA-CLNR, not a form of the class name, so
    /// lookups by code must use that value. Code must stay unique ignoring case. Icon is null if
    /// loading fails.
    /// </summary>
    public class ProductInfoDataStream : IProductInfo
    {

        /// <summary>
        /// Unique Product Code
        /// </summary>
        public string Code { get { return "DATA-CLNR"; } }

        /// <summary>
        /// Talking Name of the Product
        /// </summary>
        public string Name { get { return "Garridor Data Stream"; } }

        /// <summary>
        /// Description shown on menu/about
        /// </summary>
        public string Description { get { return "An application that automates cleaning, processing and converting collections of large CSV and data files."; } }

        /// <summary>
        /// Icon
        /// </summary>
        public ImageSource Icon { get { return ResourceHelper.LoadImage("tables-media-play-filled");  } }

        /// <summary>
        /// The directory of the product on the file system.
        /// </summary>
        public string ProductPath { get { return "GarridorDataStream"; } }

        /// <summary>
        /// The homepage of the product
        /// </summary>
        public string OnlineHome { get { return "Products/GarridorDataStream"; } }
    }
}
