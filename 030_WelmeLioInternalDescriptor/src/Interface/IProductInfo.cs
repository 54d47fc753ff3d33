using System.Windows.Media;

namespace WelmeLio.Internal.Descriptor.Interface
{
    /// <summary>
    /// Describes one product in the family. Code must be unique ignoring case across all products,
    /// because that is how products are looked up.
    /// </summary>
    public interface IProductInfo
    {

        /// <summary>
        /// Unique Product code.
        /// </summary>
        string Code { get; }

        /// <summary>
        /// Product Name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Product description, HTML, Text.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Icon knot.
        /// </summary>
        ImageSource Icon { get; }

        /// <summary>
        /// Path to the product itself.
        /// </summary>
        string ProductPath { get; }

        /// <summary>
        /// Path of the product's web page, relative to the site root, for example
        /// Products/GarridorDataEdit.
        /// </summary>
        string OnlineHome { get; }
    }
}
