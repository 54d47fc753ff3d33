using WelmeLio.Internal.Descriptor.Helper;
using WelmeLio.Internal.Descriptor.Interface;
using System.Windows.Media;

namespace WelmeLio.Internal.Descriptor.Information
{
    /// <summary>
    /// Describes the licence tool product. Code must stay unique ignoring case for lookup through
    /// ProductInfoCollection. ProductPath is a bare folder name and OnlineHome a relative path.
    /// Icon reloads on every read and is null on failure.
    /// </summary>
    public class ProductInfoLicenseTool : IProductInfo
    {

        /// <summary>
        /// Unique Product Code
        /// </summary>
        public string Code { get { return "UTIL-LIC"; } }

        /// <summary>
        /// Talking Name of the Product
        /// </summary>
        public string Name { get { return "Garridor License Tool"; } }

        /// <summary>
        /// Description shown on menu/about
        /// </summary>
        public string Description { get { return "A utility to help with licensing issues."; } }

        /// <summary>
        /// Icon
        /// </summary>
        public ImageSource Icon { get { return ResourceHelper.LoadImage("certificate-license-tools-filled");  } }

        /// <summary>
        /// The directory of the product on the file system.
        /// </summary>
        public string ProductPath { get { return "GarridorLicenseTool"; } }

        /// <summary>
        /// The homepage of the product
        /// </summary>
        public string OnlineHome { get { return "Products/GarridorLicenseTool"; } }
    }
}
