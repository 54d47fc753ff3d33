/*
 * Wraps a License for binding and exposes a status description derived from it.
 */
using WelmeLio.ApplicationCore.Boot.Product.Extensions;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.Core.Common;

namespace WelmeLio.ApplicationCore.WPF.Component.ViewModel
{
	public class LicenseViewModel : NotificationObject
	{
		private License _licenseView;
		public LicenseViewModel() : base()
		{
		}

		public License License
		{
			get
			{
				return _licenseView;
			}
			set
			{
				if (Equals(_licenseView, value) == false)
				{
					_licenseView = value;
					RaisePropertyChanged("License");
					// StatusDescription is computed from the license, so bindings must be told to
					// re-read it as well.
					RaisePropertyChanged("StatusDescription");
				}
			}
		}

		public string StatusDescription
		{
			get
			{
				return _licenseView.GetStatusDescription();
			}
		}
	}
}
