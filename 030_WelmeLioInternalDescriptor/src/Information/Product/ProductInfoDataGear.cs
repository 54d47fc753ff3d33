/*
 * Supplies fixed identity details for one product through IProductInfo: a code, a display name, an
 * empty description, an icon loaded from resources, and two relative paths.
 */
using System;
using System.Windows.Media;
using WelmeLio.Internal.Descriptor.Helper;
using WelmeLio.Internal.Descriptor.Interface;
using WelmeLio.Internal.Descriptor.Properties;

namespace WelmeLio.Internal.Descriptor.Information.Product
{
    public class ProductInfoDataGear : IProductInfo
    {
        public string Code => "DATA-GEAR";

        public string Name => "Garridor Data Gear";

        public string Description => String.Empty;

        /// <summary>
        /// Because this property is expression-bodied, LoadImage runs again on every read of Icon
        /// rather than once.
        /// </summary>
        public ImageSource Icon => ResourceHelper.LoadImage("PROD_DATA_GEAR");

        public string ProductPath => "GarridorDataGear";

        public string OnlineHome => "Products/GarridorDataGear";
    }
}
