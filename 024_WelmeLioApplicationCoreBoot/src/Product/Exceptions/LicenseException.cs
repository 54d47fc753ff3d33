using System;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;

namespace WelmeLio.ApplicationCore.Boot.Product.Exceptions 
	{
	/// <summary>
	/// This exception indicates a right's issue for a particular feature
	/// </summary>
	public class LicenseException:ApplicationException 
		{
		/// <summary>
		/// Null when built with the message-only constructor.
		/// </summary>
		private readonly License	_licError;

		public LicenseException ( string strMessage ) : base( strMessage ) 
			{
			
			}

		/// <summary>Parameterized constructor</summary>
		public LicenseException ( string strMessage, License licError ) : base( strMessage ) 
			{
			_licError = licError;
			}

		/// <summary>
		/// The license that caused the failure, or null if none was supplied.
		/// </summary>
		public License License 
			{
			get
				{
				return _licError;
				}
			}
		}
	}
