/*
 * Describes three products through the IProductInfo interface, each class returning fixed text for
 * its code, display name, description, path segment and online home path. Icon is the only
 * computed member: every read calls Helper.ResourceHelper.LoadImage with a per-product resource
 * key rather than returning a stored value. The classes hold no state, so all instances of one
 * class give the same answers.
 */
using System.Windows.Media;

namespace WelmeLio.Internal.Descriptor.Information
{
    public class ProductInfoEditor : WelmeLio.Internal.Descriptor.Interface.IProductInfo
    {
        public string Code { get { return "EDITR"; } }

        public string Name { get { return "Garridor CSV Editor"; } }

        public string Description { get { return "CSV File Editor to edit, view, sort and clean data."; } }

        /// <summary>
        /// The image is requested anew on each get, so callers that read Icon often repeat the
        /// LoadImage call.
        /// </summary>
        public System.Windows.Media.ImageSource Icon { get { return Helper.ResourceHelper.LoadImage("tables_edit"); } }

        public string ProductPath { get { return "GarridorEditor"; } }

        /// <summary>
        /// OnlineHome is "Products/" followed by the same segment ProductPath returns; all three
        /// classes keep this match.
        /// </summary>
        public string OnlineHome { get { return "Products/GarridorEditor"; } }
    }


    public class ProductInfoHTMLCleaner : WelmeLio.Internal.Descriptor.Interface.IProductInfo
    {
        public string Code { get { return "HTML-CLNR"; } }

        public string Name { get { return "Garridor HTML Cleaner"; } }

        public string Description { get { return "A utility to process and clean HTML documents, based on configurable rules. Perfect for Blogs and Content Management Systems like SharePoint."; } }

        public System.Windows.Media.ImageSource Icon { get { return Helper.ResourceHelper.LoadImage("cleanup-format-html"); } }

        public string ProductPath { get { return "GarridorHTMLCleaner"; } }

        public string OnlineHome { get { return "Products/GarridorHTMLCleaner"; } }
    }


    public class ProductInfoVFScriptEditor : WelmeLio.Internal.Descriptor.Interface.IProductInfo
    {
        public string Code { get { return "VF-SCPTED"; } }

        public string Name { get { return "VisualFiles Script Editor"; } }

        public string Description { get { return "A fully featured, syntax highlighting, editor for VisualFiles scripts."; } }

        public System.Windows.Media.ImageSource Icon { get { return Helper.ResourceHelper.LoadImage("document_heart"); } }

        public string ProductPath { get { return "VisualFilesScriptEditor"; } }

        public string OnlineHome { get { return "Products/VisualFilesScriptEditor"; } }
    }
}
