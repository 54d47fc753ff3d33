namespace WelmeLio.Product.Information.Properties {
    /// <summary>
    ///   Strongly typed access to the product icons in WelmeLio.Product.Information.Properties.Resources.
    /// </summary>
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("WelmeLio.Product.Information.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap Album_6_32x32x32 {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Album_6_32x32x32"))); }
        }

        internal static global::System.Drawing.Bitmap Linker_4_32x32x32 {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Linker_4_32x32x32"))); }
        }
    }
}
