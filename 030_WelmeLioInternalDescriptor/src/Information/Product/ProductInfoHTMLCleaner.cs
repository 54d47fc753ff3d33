/*
 * Describes one product as fixed IProductInfo values. FetchMessages shows it with Name as the
 * title and Description as the message, unless the caller excludes "HTML-CLNR".
 */
using System.Windows.Media;
using WelmeLio.Internal.Descriptor.Helper;
using WelmeLio.Internal.Descriptor.Interface;
using WelmeLio.Internal.Descriptor.Properties;

namespace WelmeLio.Internal.Descriptor.Information.Product
{
    public class ProductInfoHTMLCleaner : IProductInfo
    {
        public string Code => "HTML-CLNR";
        public string Name => "Garridor HTML Cleaner";
        public string Description => "A utility to process and clean HTML documents, based on configurable rules. Perfect for Blogs and Content Management Systems like SharePoint.";
        public ImageSource Icon => ResourceHelper.LoadImage("PROD_HTML_CLNR");
        public string ProductPath => $"GarridorHTMLCleaner";
        /// <summary>
        /// OnlineHome repeats ProductPath under a "Products/" prefix, so renaming one without the
        /// other breaks that pairing.
        /// </summary>
        public string OnlineHome => "Products/GarridorHTMLCleaner";
    }
}
