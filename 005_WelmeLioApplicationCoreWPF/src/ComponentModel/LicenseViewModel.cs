/*
 * Wraps a License for binding and derives a status text from it; setting License raises change
 * notifications for both properties, so bound views refresh the text together.
 */
using System;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.Text.Serialisation;

using WelmeLio.ApplicationCore.Boot.Product;
using WelmeLio.ApplicationCore.Boot.Product.Extensions;

namespace WelmeLio.ApplicationCore.WPF.ComponentModel
{
    public class LicenseViewModel
        : BaseViewModel
    {
        private License _licenseView;

        public LicenseViewModel()
            :base()
        {
        }

        public License License
        {
            get
            {
                return this._licenseView;
            }
            set
            {
                // An equal value raises no notifications.
                if (!Object.Equals(this._licenseView, value))
                {
                    this._licenseView = value;
                    RaisePropertyChanged(() => License);
                    // StatusDescription has no field of its own, so only this call tells bindings
                    // to re-read it.
                    RaisePropertyChanged(() => StatusDescription);
                }
            }
        }

        public String StatusDescription
        {
            get
            {
                return _licenseView.GetStatusDescription();
            }
        }
    }
}
