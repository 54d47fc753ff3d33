/*
 * Describes one product with fixed values by overriding the ProductInfo base members. Each getter
 * returns a constant or a bundled resource, so there is no state to keep and no call order to
 * follow.
 */
namespace WelmeLio.Product.Information {
    using Descriptor = WelmeLio.Product.Descriptor;
    public class ProductInfoAlbum : Descriptor.ProductInfo {
        public ProductInfoAlbum() : base() { }
        #region Overrides of ProductInfo

        public override string Code {
            get {
                return "ALBUM";
            }
        }

        public override string Name {
            get {
                return "Harbor Album";
            }
        }

        public override string Description {
            get {
                // The <%CompanyAnchor%> and <%ProductAnchor%> tokens pass through string.Format
                // unchanged, because they are not {n} format items.
                return string.Format("<p><strong>Also from <%CompanyAnchor%>:</strong></p><p><%ProductAnchor%>"
                    + " is a product to quickly process collections of images from multiple sources, in order"
                    + " to re-size them and/or add logos and text.</p>");
            }
        }

        public override System.Drawing.Image Icon {
            get { 
                return Information.Properties.Resources.Album_6_32x32x32;
            }
        }

        public override string ProductPath {
            get {
                return "GarridorAlbum";
            }
        }
        
        /// <summary>
        /// Slash-separated path that ends in the same segment ProductPath returns.
        /// </summary>
        public override string OnlineHome {
            get {
                return "WelmeLio/Products/GarridorAlbum";
            }
        }            

        /// <summary>
        /// Expression-bodied, unlike the other overrides, and always reports the product as not
        /// free.
        /// </summary>
        public override bool IsFree => false;

        #endregion
    }
}
