using WelmeLio.Internal.Descriptor.Helper;
using WelmeLio.Internal.Descriptor.Interface;
using System.Windows.Media;

namespace WelmeLio.Internal.Descriptor.Information
{
    /// <summary>
    /// Describes the file wrangler product. Code must stay unique ignoring case, because
    /// ProductInfoCollection.IndexOf stops at the first match. Each Icon read loads a fresh frozen
    /// bitmap, or returns null when the resource cannot be loaded.
    /// </summary>
    public class ProductInfoFileWrangler : IProductInfo
    {

        /// <summary>
        /// Unique Product Code
        /// </summary>
        public string Code { get { return "FILE-WRNG"; } }

        /// <summary>
        /// Talking Name of the Product
        /// </summary>
        public string Name { get { return "Garridor File Wrangler"; } }

        /// <summary>
        /// Description shown on menu/about
        /// </summary>
        public string Description { get { return "A powerful tool for renaming many files in one go, using rules like search/replace."; } }

        /// <summary>
        /// Icon
        /// </summary>
        public ImageSource Icon { get { return ResourceHelper.LoadImage("file-rename");  } }

        /// <summary>
        /// The directory of the product on the file system.
        /// </summary>
        public string ProductPath { get { return "GarridorFileWrangler"; } }

        /// <summary>
        /// The homepage of the product
        /// </summary>
        public string OnlineHome { get { return "Products/GarridorFileWrangler"; } }
    }
}
