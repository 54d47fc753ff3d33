/*
 * Describes one product as fixed IProductInfo values. FetchMessages never shows it, because
 * "EDITR" is always in its product exclusion set, whatever the caller passes.
 */
using System.Windows.Media;
using WelmeLio.Internal.Descriptor.Helper;
using WelmeLio.Internal.Descriptor.Interface;
using WelmeLio.Internal.Descriptor.Properties;

namespace WelmeLio.Internal.Descriptor.Information.Product
{
    public class ProductInfoEditor : IProductInfo
    {
        public string Code => "EDITR";
        public string Name => "Garridor CSV Editor";
        public string Description => "CSV File Editor to edit, view, sort and clean data.";
        public ImageSource Icon => ResourceHelper.LoadImage("PROD_EDITR");
        public string ProductPath => $"GarridorEditor";
        public string OnlineHome => "Products/GarridorEditor";
    }
}
