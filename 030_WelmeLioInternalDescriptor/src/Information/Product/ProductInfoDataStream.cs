/*
 * Describes one product as fixed IProductInfo values. FetchMessages includes it with its Name,
 * Description and icon unless the caller passes its code as productCodeExclude.
 */
using System.Windows.Media;
using WelmeLio.Internal.Descriptor.Helper;
using WelmeLio.Internal.Descriptor.Interface;
using WelmeLio.Internal.Descriptor.Properties;

namespace WelmeLio.Internal.Descriptor.Information.Product
{
    public class ProductInfoDataStream : IProductInfo
    {
        /// <summary>
        /// Exclusion in FetchMessages and the generated MakeProductLink token both key on this
        /// exact string, not on the class name.
        /// </summary>
        public string Code => "DATA-CLNR";
        public string Name => "Garridor Data Stream";
        public string Description => "Complementing Garridor Data Edit, an application that automates cleaning, processing and converting large CSV and data files.";
        public ImageSource Icon => ResourceHelper.LoadImage("PROD_DATA_CLNR");
        public string ProductPath => $"GarridorDataStream";
        public string OnlineHome => "Products/GarridorDataStream";
    }
}
