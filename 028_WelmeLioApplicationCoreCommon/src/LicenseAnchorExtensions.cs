using WelmeLio.ApplicationCore.Boot.Product.Licensing;

namespace WelmeLio.ApplicationCore.Common
{
    /// <summary>
    /// The anchors of the left-out Licensing/License.cs copy, for 024's License: the name and the
    /// domain are inserted without any HTML encoding.
    /// </summary>
    public static class LicenseAnchorExtensions
    {
        public static string MakeCompanyAnchor(this License license, string strName)
        {
            return "<a href='" + license.Domain.AbsoluteUri + "'>" + strName + "</a>";
        }

        public static string MakeProductAnchor(this License license, string strName)
        {
            return "<a href='" + license.ProductURL + "'>" + strName + "</a>";
        }
    }
}
