using WelmeLio.ApplicationCore.Boot.Product.Extensions;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.Core.Common;

namespace WelmeLio.ApplicationCore.WPF.Component.ViewModel
{
	/// <summary>
	/// Shows one execution token; StatusDescription is read from the token.
	/// </summary>
	public class ExecutionTokenViewModel : NotificationObject
	{
		private ExecutionToken _executionToken;
		private bool _showLicenses;

		public ExecutionToken ExecutionToken
		{
			get { return _executionToken; }
			set
			{
				if (SetAndNotify(ref _executionToken, value, "ExecutionToken"))
				{
					RaisePropertyChanged("StatusDescription");
				}
			}
		}

		/// <summary>
		/// Whether the view lists the licences the token belongs to.
		/// </summary>
		public bool ShowLicenses
		{
			get { return _showLicenses; }
			set { SetAndNotify(ref _showLicenses, value, "ShowLicenses"); }
		}

		public string StatusDescription
		{
			get { return _executionToken.GetStatusDescription(); }
		}
	}
}
