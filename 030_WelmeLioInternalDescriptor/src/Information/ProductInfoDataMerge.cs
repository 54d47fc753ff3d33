using WelmeLio.Internal.Descriptor.Helper;
using WelmeLio.Internal.Descriptor.Interface;
using System.Windows.Media;

namespace WelmeLio.Internal.Descriptor.Information
{
    /// <summary>
    /// Describes the data merge product. Code must not collide, ignoring case, with any other
    /// product's code, or Find will only ever return whichever one loads first. Icon is null when
    /// its resource is absent.
    /// </summary>
    public class ProductInfoDataMerge : IProductInfo
    {

        /// <summary>
        /// Unique Product Code
        /// </summary>
        public string Code { get { return "DATA-MERGE"; } }

        /// <summary>
        /// Talking Name of the Product
        /// </summary>
        public string Name { get { return "Garridor Data Merge"; } }

        /// <summary>
        /// Description shown on menu/about
        /// </summary>
        public string Description { get { return "Merge tabular data into text, HTML, email, and SQL."; } }

        /// <summary>
        /// Icon
        /// </summary>
        public ImageSource Icon { get { return ResourceHelper.LoadImage("table-row-down-document-text");  } }

        /// <summary>
        /// The directory of the product on the file system.
        /// </summary>
        public string ProductPath { get { return "GarridorDataMerge"; } }

        /// <summary>
        /// The homepage of the product
        /// </summary>
        public string OnlineHome { get { return "Products/GarridorDataMerge"; } }
    }
}
