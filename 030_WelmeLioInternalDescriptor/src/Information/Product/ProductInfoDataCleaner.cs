using WelmeLio.Internal.Descriptor.Interface;


namespace WelmeLio.Internal.Descriptor.Information.Product
{
    /// <summary>
    /// Garridor Data Cleaner Information
    /// </summary>
    public class ProductInfoDataCleaner : IProductInfo
    {
        /// <summary>
        /// Unique Code descriptor
        /// </summary>
        public string Code { get => "DATA-CLNR"; }
        /// <summary>
        /// Product Name
        /// </summary>
        public string Name { get => "Garridor Data Cleaner"; }
        /// <summary>
        /// Product Description for use in presentation and
        /// identification around the program (shortcuts, links
        /// installation)
        /// </summary>
        public string Description { get => "Complementing Garridor CSV Editor, " +
                "an application that automates cleaning, processing" +
                " and converting large CSV and data files."; }
        
        /// <summary>
        /// representative icon image of the program
        /// </summary>
        public System.Windows.Media.ImageSource Icon
        {
            // The getter has no backing field, so each read of Icon evaluates the resource lookup
            // again rather than reusing an earlier result. A caller that draws the icon
            // repeatedly, such as an installer list, can keep one reference instead of reading the
            // property each time.
            get => Helper.ResourceHelper.LoadImage("PROD_DATA_CLNR");
        }

        /// <summary>
        /// local file path identifier (local install path)
        /// </summary>
        public string ProductPath { get => "GarridorDATACleaner"; }
        /// <summary>
        /// Online working directory for update retrevial and availability checking
        /// </summary>
        public string OnlineHome { get => "Products/GarridorDATACleaner"; }

    }
}
