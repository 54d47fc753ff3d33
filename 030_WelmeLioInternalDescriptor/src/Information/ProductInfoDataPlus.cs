using WelmeLio.Internal.Descriptor.Helper;
using WelmeLio.Internal.Descriptor.Interface;
using System.Windows.Media;

namespace WelmeLio.Internal.Descriptor.Information
{
    /// <summary>
    /// Describes the data plus product. Description is an empty string, so menus and about boxes
    /// show no text for it. Code must stay unique ignoring case for lookup. Icon is null if loading
    /// fails.
    /// </summary>
    public class ProductInfoDataPlus : IProductInfo
    {

        /// <summary>
        /// Unique Product Code
        /// </summary>
        public string Code { get { return "DATA-PLUS"; } }

        /// <summary>
        /// Talking Name of the Product
        /// </summary>
        public string Name { get { return "Garridor Data Plus"; } }

        /// <summary>
        /// Description shown on menu/about
        /// </summary>
        public string Description { get { return ""; } }

        /// <summary>
        /// Icon
        /// </summary>
        public ImageSource Icon { get { return ResourceHelper.LoadImage("table-cloud-filled");  } }

        /// <summary>
        /// The directory of the product on the file system.
        /// </summary>
        public string ProductPath { get { return "GarridorDataPlus"; } }

        /// <summary>
        /// The homepage of the product
        /// </summary>
        public string OnlineHome { get { return "Products/GarridorDataPlus"; } }
    }
}
