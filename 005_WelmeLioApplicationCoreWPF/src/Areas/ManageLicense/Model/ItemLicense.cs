/*
 * Wraps one License as a row in the management list. The base ItemEdit holds the license as Model,
 * and the two description texts come from extension methods on that license.
 */
using WelmeLio.ApplicationCore.Boot.Product.Extensions;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;

namespace WelmeLio.ApplicationCore.WPF.Areas.ManageLicense.Model
{
    public class ItemLicense : ItemEdit<License>
    {
        public ItemLicense(License license) : base(license)
        {
        }

        public string StatusDescription => Model.GetStatusDescription();
        public string RoleDescription => Model.GetRoleDescription();
    }
}
