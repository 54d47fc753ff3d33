/*
 * Supplies script token values for company, product and license details, taken from an execution
 * context and the primary license it holds when this object is built. Each token that needs the
 * license falls back to plain text or a fixed vendor link when there is no license.
 */
using System;

using WelmeLio.ApplicationCore.Boot.Product.Extensions;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;

namespace WelmeLio.ApplicationCore.Common.Scripting
{
	public class TokenSupplierProduct
	{
		// Private Fields
		private readonly License _licSource = null;
		private readonly ExecutionContextCommon _eccContext = null;

		// Constructors
		public TokenSupplierProduct(ExecutionContextCommon eccContext)
		{
			_eccContext = eccContext;
			// The license is read once here, so a later change to the context's primary license is
			// not seen by this instance.
			_licSource = _eccContext.PrimaryLicense;
		}

		// Token Expansion
		public string CompanyWEBAddress
		{
			get
			{
				if (_licSource == null) { return "http://www.vendor.example"; }
				return _licSource.Domain.Host;
			}
		}

		public string CompanyName
		{
			get { return _eccContext.CompanyName; }
		}

		public string CompanyAnchor
		{
			get
			{
				if (_licSource == null) { return "<a href='http://www.vendor.example'>" + _eccContext.CompanyName + "</a>"; }
				return _licSource.MakeCompanyAnchor(_eccContext.CompanyName);
			}
		}

		public string ProductName
		{
			get { return _eccContext.ProductName; }
		}

		public string ProductAnchor
		{
			get
			{
				if (_licSource == null) { return _eccContext.ProductName; }
				return _licSource.MakeProductAnchor(_eccContext.ProductName);
			}
		}

		public string DaysToExpire
		{
			get
			{
				TimeSpan tsTimeToGo = default(TimeSpan);

				if (_licSource != null)
				{
					if (_licSource.DateExpires != null)
					{
						// DateExpires is nullable. The time left is formatted to two decimals: 36
						// hours left gives "1.50", and a license that has already expired gives a
						// negative value.
						tsTimeToGo = (DateTime)_licSource.DateExpires - DateTime.Now;
						return string.Format("{0:0.00}", tsTimeToGo.TotalDays);
					}
				}

				// A dash stands for either no license or no expiry date.
				return "-";
			}
		}

		// Public Methods
		public string MakeFeedbackURL(string strText)
		{
			if (_licSource != null)
			{
				return "<a href='" + _licSource.MakeSiteLink("Contact") + "'>" + strText + "</a>";
			}

			return strText;
		}
	}
}
