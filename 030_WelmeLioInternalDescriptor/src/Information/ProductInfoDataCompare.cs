using WelmeLio.Internal.Descriptor.Helper;
using WelmeLio.Internal.Descriptor.Interface;
using System.Windows.Media;

namespace WelmeLio.Internal.Descriptor.Information
{
    /// <summary>
    /// Describes the data compare product. Code must stay unique across all IProductInfo types,
    /// since ProductInfoCollection.Find returns the first case-insensitive match. The icon is
    /// reloaded from resources on every Icon read, and is null if loading fails.
    /// </summary>
    public class ProductInfoDataCompare : IProductInfo
    {

        /// <summary>
        /// Unique Product Code
        /// </summary>
        public string Code { get { return "DATA-COMP"; } }

        /// <summary>
        /// Talking Name of the Product
        /// </summary>
        public string Name { get { return "Garridor Data Compare"; } }

        /// <summary>
        /// Description shown on menu/about
        /// </summary>
        public string Description { get { return "Compare and synchronise CSV and tabular text files."; } }

        /// <summary>
        /// Icon
        /// </summary>
        public ImageSource Icon { get { return ResourceHelper.LoadImage("tables-arrow-left-right");  } }

        /// <summary>
        /// The directory of the product on the file system.
        /// </summary>
        public string ProductPath { get { return "GarridorDataCompare"; } }

        /// <summary>
        /// The homepage of the product
        /// </summary>
        public string OnlineHome { get { return "Products/GarridorDataCompare"; } }
    }
}
