using WelmeLio.Internal.Descriptor.Helper;
using WelmeLio.Internal.Descriptor.Interface;
using System.Windows.Media;

namespace WelmeLio.Internal.Descriptor.Information
{
    /// <summary>
    /// Describes the data edit product. Code must stay unique ignoring case, because lookup by code
    /// returns only the first match. Icon builds a new frozen bitmap on each read and returns null
    /// when the resource cannot be loaded.
    /// </summary>
    public class ProductInfoDataEdit : IProductInfo
    {

        /// <summary>
        /// Unique Product Code
        /// </summary>
        public string Code { get { return "DATA-EDIT"; } }

        /// <summary>
        /// Talking Name of the Product
        /// </summary>
        public string Name { get { return "Garridor Data Edit"; } }

        /// <summary>
        /// Description shown on menu/about
        /// </summary>
        public string Description { get { return "A new modern CSV Editor - the ultimate CSV and tabular text editor. Packed with powerful tools, it can open, edit and export any format of delimited text."; } }

        /// <summary>
        /// Icon
        /// </summary>
        public ImageSource Icon { get { return ResourceHelper.LoadImage("tables-edit-filled");  } }

        /// <summary>
        /// The directory of the product on the file system.
        /// </summary>
        public string ProductPath { get { return "GarridorDataEdit"; } }

        /// <summary>
        /// The homepage of the product
        /// </summary>
        public string OnlineHome { get { return "Products/GarridorDataEdit"; } }
    }
}
