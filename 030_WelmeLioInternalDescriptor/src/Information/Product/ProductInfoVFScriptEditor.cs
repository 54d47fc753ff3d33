/*
 * Describes one product as fixed IProductInfo values. FetchMessages never shows it, because
 * "VF-SCPTED" is always in its product exclusion set.
 */
using System.Windows.Media;
using WelmeLio.Internal.Descriptor.Helper;
using WelmeLio.Internal.Descriptor.Interface;
using WelmeLio.Internal.Descriptor.Properties;

namespace WelmeLio.Internal.Descriptor.Information.Product
{
    public class ProductInfoVFScriptEditor : IProductInfo
    {
        public string Code => "VF-SCPTED";
        public string Name => "VisualFiles Script Editor";
        public string Description => "A fully featured, syntax highlighting, editor for VisualFiles scripts.";
        /// <summary>
        /// Each read of Icon calls ResourceHelper.LoadImage with this key again.
        /// </summary>
        public ImageSource Icon => ResourceHelper.LoadImage("PROD_VF_SCPTED");
        public string ProductPath => $"VisualFilesScriptEditor";
        public string OnlineHome => "Products/VisualFilesScriptEditor";
    }
}
