/*
 * Describes one product through IProductInfo with fixed values: a code, display name, description,
 * icon, local path and online path.
 */
using WelmeLio.Internal.Descriptor.Helper;
using WelmeLio.Internal.Descriptor.Interface;
using System.Windows.Media;

namespace WelmeLio.Internal.Descriptor.Information
{
    public class ProductInfoDataTools : IProductInfo
    {
        public string Code => "DATA-TOOLS";
        public string Name => "Garridor Data Tools";
        public string Description => "A free collection of tools to clean, process and convert large CSV and data files.";
        /// <summary>
        /// Being expression-bodied, this calls ResourceHelper.LoadImage on every read instead of
        /// keeping one loaded image.
        /// </summary>
        public ImageSource Icon => ResourceHelper.LoadImage("table-tools-filled");
        public string ProductPath => "GarridorDataTools";
        public string OnlineHome => "Products/GarridorDataTools";
    }
}
