/*
 * Loads PNG icons from this assembly's resources through WPF pack URIs, returning a frozen bitmap
 * or null on failure.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace WelmeLio.Internal.Descriptor.Helper
{
    internal class ResourceHelper
    {


        internal static ImageSource LoadImage(string name)
        {
            try
            {
                string assemblyName = typeof(Interface.IProductInfo).Assembly.GetName().Name;

                // For "file-rename" the URI ends ";component/icons/file-rename.png" after the
                // assembly name.
                var uri = new Uri("pack://application:,,,/" + assemblyName + ";component/icons/" + name + ".png");

                var bmp = new BitmapImage();
                bmp.BeginInit();
                bmp.UriSource = uri;
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.EndInit();
                // Freezing makes the bitmap read-only and usable across threads.
                bmp.Freeze();
                return bmp;
            }
            catch (Exception)
            {
            }

            return null;
        }
    }
}
