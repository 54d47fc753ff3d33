/*
 * Describes one product through IProductInfo, with every property returning fixed text except
 * Icon, which loads an image by resource key on each get.
 */
using WelmeLio.Internal.Descriptor.Interface;

namespace WelmeLio.Internal.Descriptor.Information
{
    public class ProductInfoRenamer : IProductInfo
    {
        public string Code
        {
            get { return "RENAM"; }
        }

        public string Name
        {
            get { return "Garridor Renamer"; }
        }

        public string Description
        {
            get { return "A powerful tool for renaming many files in one go, using rules like search/replace and MP3/image tags."; }
        }

        public System.Windows.Media.ImageSource Icon
        {
            // The key matches the name of the PROD_RENAM bitmap entry in this assembly's generated
            // Resources class.
            get { return Helper.ResourceHelper.LoadImage("PROD_RENAM"); }
        }

        public string ProductPath
        {
            get { return "GarridorRenamer"; }
        }

        public string OnlineHome
        {
            get { return "Products/GarridorRenamer"; }
        }
    }
}
