using WelmeLio.Internal.Descriptor.Interface;
using System.Windows.Media;
using WelmeLio.Internal.Descriptor.Helper;

namespace WelmeLio.Internal.Descriptor.Information.Product
{
    /// <summary>
    /// Describes the properties and configuration data of the <c>Garridor Data Cleanser</c> Product.
    /// </summary>
    public class ProductInfoDataCleanser : IProductInfo
    {
        /// <summary>
        /// Fixed code that identifies this product; the Pro licence request carries a product code
        /// to the online service.
        /// </summary>
        public string Code
        {
            get { return "DATA-CLNR"; }
        }

        public string Name
        {
            get { return "Garridor Data Cleanser"; }
        }

        public string Description
        {
            get { return "Complementing Garridor CSV Editor, an application that automates cleaning, processing and converting large CSV and data files."; }
        }

        public ImageSource Icon
        {
            // Each read loads the image again; nothing is cached in this class.
            get { return ResourceHelper.LoadImage("PROD_DATA_CLNR"); }
        }

        public string ProductPath
        {
            // Bare folder name with no separators, so callers can join it under their own base
            // directory.
            get { return "GarridorDataCleanser"; }
        }

        public string OnlineHome
        {
            // Relative path with no leading slash, meant to be appended to the online site's base
            // address.
            get { return "Products/GarridorDataCleanser"; }
        }
    }
}
