/*
 * Extension methods on License that produce display text and web addresses. Status and role text
 * come back empty for a null license. Site and product links start from the license's Domain,
 * rebuilt by AppendDomain with an https scheme. Download and web-call addresses start from
 * OnlineServiceSetting.Address instead. Product codes, location codes and API roots are
 * lower-cased as they are appended.
 */
using System.Text;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;

namespace WelmeLio.ApplicationCore.Boot.Product.Extensions 
	{
	public static class LicenseExtensions 
		{
		private const string STATIC_LINK_SITE = "staticlink/site/";
		private const string STATIC_LINK_PRODUCT = "staticlink/product/";
		private const string CONTENT_PRODUCT = "contentproduct/";
		private const string CONTENT_LATEST = "/latest/";
		
		/// <summary>Return a readble description of the <see cref="License.Status"/> </summary>
		public static string GetStatusDescription ( this License license )
			{
			if ( license == null ) 
				{
				return string.Empty;
				}
			return license.Status.ToString().AddSpace();
			}

		/// <summary>Return a readable description of which kind of license was supplied <see cref="License.Status"/> </summary>
		public static string GetRoleDescription ( this License license )
			{
			if ( license == null ) 
				{
				return string.Empty;
				}
			// FREE is checked before LITE, so a license with both reads as Free; with neither it
			// reads as Professional.
			if ( license.HaveOption( "FREE" ) ) 
				{
				return "Free";
				}

			if ( license.HaveOption( "LITE" ) ) 
				{
				return "Lite";
				}

			return "Professional";
			}

		public static string MakeSiteLink ( this License license, string strLocationCode ) 
			{
			if ( license == null ) 
				{
				return string.Empty;
				}
			StringBuilder sbRet = new StringBuilder();
			// True is always passed, so site and product links use https whatever scheme the
			// Domain itself has.
			license.AppendDomain( sbRet, true );

			sbRet.Append( STATIC_LINK_SITE );
			sbRet.Append( strLocationCode.ToLower() );

			return sbRet.ToString();
			}

		public static string MakeProductLink ( this License license, string strLocationCode ) 
			{
			return license.MakeProductLink( license.ProductCode, strLocationCode );
			}

		public static string MakeProductLink ( this License license, string strProductCode, string strLocationCode ) 
			{
			if ( license == null ) 
				{
				return string.Empty;
				}
			StringBuilder sbRet = new StringBuilder();
			license.AppendDomain( sbRet, true );

			sbRet.Append( STATIC_LINK_PRODUCT );
			sbRet.Append( strProductCode.ToLower() );
			sbRet.Append( "/" );
			sbRet.Append( strLocationCode.ToLower() );

			return sbRet.ToString();
			}

		public static string MakeProductDownloadURL ( this License license, string strEntryPoint, bool latestVersion, bool bSecure ) 
			{
			return license.MakeProductDownloadURL( license.ProductCode, strEntryPoint, latestVersion, bSecure );
			}

		public static string MakeProductDownloadURL ( this License license, string productCode, string strEntryPoint, bool latestVersion, bool bSecure ) 
			{
			if ( license == null ) 
				{
				return string.Empty;
				}
			StringBuilder sbRet = new StringBuilder( OnlineServiceSetting.Address.AbsoluteUri );
			// With latest set, the result is the service address, then
			// contentproduct/{code}/latest/{entry}. Otherwise it is contentproduct/{code}/{entry}.
			if ( latestVersion ) 
				{
				sbRet.Append( CONTENT_PRODUCT );
				sbRet.Append( productCode.ToLower() );
				sbRet.Append( CONTENT_LATEST );
				}
			else
				{
				sbRet.Append( CONTENT_PRODUCT );
				sbRet.Append( productCode.ToLower() );
				sbRet.Append( '/' );
				}
			sbRet.Append( strEntryPoint );
			return sbRet.ToString();
			}

		public static string MakeProductWEBCallURL ( this License license, string strEntryPoint, bool bSecure ) 
			{
			if ( license == null ) 
				{
				return string.Empty;
				}

			StringBuilder sbRet = new StringBuilder( OnlineServiceSetting.Address.AbsoluteUri );
			// APIRoot and the entry point are lower-cased here, unlike the download entry point,
			// which is appended exactly as given.
			sbRet.Append( license.APIRoot.ToLower() );
			sbRet.Append( '/' );
			sbRet.Append( strEntryPoint.ToLower() );

			return sbRet.ToString();
			}

		private static StringBuilder AppendDomain ( this License license, StringBuilder sbRet, bool bSecure ) 
			{
			// Splitting AbsoluteUri on '/' puts the scheme and colon at index 0 and an empty part
			// at 1 from the double slash. The host and path segments follow, plus an empty last
			// part when the URI ends in '/'.
			string[]
				astrParts = license.Domain.AbsoluteUri.Split( '/' );
			if ( bSecure ) 
				{
				sbRet.Append( System.Uri.UriSchemeHttps );
				}
			else
				{
				sbRet.Append( System.Uri.UriSchemeHttp );
				}

			sbRet.Append( "://" );

			for ( int intIndex = 1; intIndex < astrParts.Length; intIndex++ ) 
				{
				if ( astrParts[ intIndex ].Length > 0 ) 
					{
					sbRet.Append( astrParts[ intIndex ] );
					sbRet.Append( '/' );
					}
				}

			return sbRet;
			}
		}
	}
