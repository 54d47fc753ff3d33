/*
 * Describes one product as fixed IProductInfo values. FetchMessages shows it as a MessageDisplay,
 * with Name as the title and Description as the message, unless "DATA-EDIT" is passed as
 * productCodeExclude.
 */
using System.Windows.Media;
using WelmeLio.Internal.Descriptor.Helper;
using WelmeLio.Internal.Descriptor.Interface;
using WelmeLio.Internal.Descriptor.Properties;

namespace WelmeLio.Internal.Descriptor.Information.Product
{
    public class ProductInfoDataEdit : IProductInfo
    {
        public string Code => "DATA-EDIT";
        public string Name => "Garridor Data Edit";
        public string Description => "A new modern CSV Editor - the ultimate CSV and tabular text editor. Packed with powerful tools, it can open, edit and export any format of delimited text.";
        public ImageSource Icon => ResourceHelper.LoadImage("PROD_DATA_EDIT");
        public string ProductPath => $"GarridorDataEdit";
        /// <summary>
        /// OnlineHome is ProductPath with a "Products/" prefix; the other product classes keep the
        /// same pairing.
        /// </summary>
        public string OnlineHome => "Products/GarridorDataEdit";
    }
}
