using WelmeLio.Internal.Descriptor.Helper;
using WelmeLio.Internal.Descriptor.Interface;
using System.Windows.Media;

namespace WelmeLio.Internal.Descriptor.Information
{
    /// <summary>
    /// Describes the markdown edit product. Code must stay unique ignoring case, as the collection
    /// returns the first matching entry. Icon loads a new frozen bitmap on each read and returns
    /// null if the resource is missing.
    /// </summary>
    public class ProductInfoMarkdownEdit : IProductInfo
    {

        /// <summary>
        /// Unique Product Code
        /// </summary>
        public string Code { get { return "MARKDOWN-EDIT"; } }

        /// <summary>
        /// Talking Name of the Product
        /// </summary>
        public string Name { get { return "Garridor Markdown Edit"; } }

        /// <summary>
        /// Description shown on menu/about
        /// </summary>
        public string Description { get { return "Open and organise markdown documents."; } }

        /// <summary>
        /// Icon
        /// </summary>
        public ImageSource Icon { get { return ResourceHelper.LoadImage("page-number-top-edit-filled");  } }

        /// <summary>
        /// The directory of the product on the file system.
        /// </summary>
        public string ProductPath { get { return "GarridorMarkdownEdit"; } }

        /// <summary>
        /// The homepage of the product
        /// </summary>
        public string OnlineHome { get { return "Products/GarridorMarkdownEdit"; } }
    }
}
