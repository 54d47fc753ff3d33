/*
 * Chooses license record classes and signature schemes by record format version, and holds small
 * shared helpers. Versions 0 and 1 sign and verify with SHA1 and the 2013 public key. Version 2
 * and any other number use SHA256 and the 2017 key, so a license must be verified with the version
 * it was signed under. The helpers also add the standard FREE, LITE and PRO_FULL options, map a
 * status to a sentence, turn dates into signing stamps and write simple XML elements.
 */
using System;
using System.Xml;
using WelmeLio.Core.Encrypt;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Interface;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Record;

namespace WelmeLio.ApplicationCore.Boot.Product.Licensing.Helper
	{
	public static class LicenseHelper
		{
		public const Int32 CURRENT_VERSION = 2;
		public static ILicenseRecord CreateRecord ( Int32 intVersion )
			{
			switch ( intVersion )
				{
				// Only version 0 maps to the old record. Every other number, including unknown or
				// negative ones, builds a v02 record that is given the number it was asked for.
				case 0:
					return new LicenseRecord_v01();

				case 1:
				case CURRENT_VERSION:
				default:
					return new LicenseRecord_v02( intVersion );
				}
			}
		public static ILicenseRecord CreateRecord ()
			{
			return new LicenseRecord_v02( CURRENT_VERSION );
			}
		public static ILicenseRecord CreateRecord ( String strDomain )
			{
			return new LicenseRecord_v02( strDomain, CURRENT_VERSION );
			}
		public static String CreateSignature ( Int32 intVersion, String privateKey, String validationContent )
			{
			switch ( intVersion )
				{
				case 0:
				case 1:
					return Encryption.CreateSignatureSHA1( privateKey, validationContent );

				case 2:
				default:
					return Encryption.CreateSignatureSHA256( privateKey, validationContent );
				}
			}
		public static Boolean VerifySignature ( Int32 intVersion, String signature, String validationContent )
			{
			switch ( intVersion )
				{
				case 0:
				case 1:
					return Encryption.VerifySignatureSHA1( PublicKeys.LicenseKey_2013, signature, validationContent );

				case 2:
				default:
					return Encryption.VerifySignatureSHA256( PublicKeys.LicenseKey_2017, signature, validationContent );
				}
			}
		/// <summary>Adds a option to the <see cref="ILicenseOptionCollection"/> for a FREE Product</summary>
		public static void AddOption_FREE ( ILicenseOptionCollection optionCollection, DateTime? dtExpires )
			{
			optionCollection.Add( "FREE", "Free Version", dtExpires );
			}
		/// <summary>Adds a option to the <see cref="ILicenseOptionCollection"/> for a LITE Product</summary>
		public static void AddOption_LITE ( ILicenseOptionCollection optionCollection )
			{
			optionCollection.Add( "LITE", "Free Functionality" );
			}
		/// <summary>Adds a option to the <see cref="ILicenseOptionCollection"/> for a PRO_FULL Product</summary>
		public static void AddOption_PROLimited ( ILicenseOptionCollection optionCollection, DateTime? dtExpires )
			{
			optionCollection.Add( "PRO_FULL", "Trial Professional", dtExpires );
			}
		public static String MakeStatusDescription ( LicenseStatus licenseStatus, String strValidAddition )
			{
			String
				strRet;
			switch ( licenseStatus )
				{
				case LicenseStatus.SignedValid:
					strRet = "The license is valid";
					if ( String.IsNullOrEmpty( strValidAddition ) == false )
						{
						// The addition is appended directly with no separator, so the caller
						// supplies any leading space or punctuation.
						strRet += strValidAddition;
						}
					break;
				case LicenseStatus.BadSignature:
					strRet = "The license has a bad signature";
					break;
				case LicenseStatus.SignedBadComputerID:
					strRet = "The license is valid - but is for another computer";
					break;
				case LicenseStatus.SignedInvalid:
					strRet = "The license is valid - but has no current options";
					break;
				case LicenseStatus.Unsigned:
				// Unsigned and any unlisted status share the unsigned text.
				default:
					strRet = "The license unsigned";
					break;
				}
			return strRet;
			}
		/// <summary>Converts a <see cref="DateTime"/> to a long integer for signing a license</summary>
		internal static Int64 DateStamp ( this DateTime dtSource )
			{
			// Ticks count 100 ns units, so dividing by 10,000,000 gives whole UTC seconds from
			// DateTime's zero point, with fractions truncated: 25,000,000 ticks give stamp 2.
			return dtSource.ToUniversalTime().Ticks / 10000000L;
			}
		/// <summary>Converts a <see cref="DateTimeOffset"/> to a long integer for signing a license</summary>
		internal static Int64 DateStamp ( DateTimeOffset dtSource )
			{
			// DateTimeOffset.Ticks is the offset's clock time rather than UtcTicks, so this stamp
			// depends on the stored offset.
			return dtSource.Ticks / 10000000L;
			}
		/// <summary>Writes a simple central element for license and host definition</summary>
		internal static void WriteEntry ( XmlWriter xmlOutput, String strName, String strValue )
			{
			// An empty or null value still writes the element, just with no content, so readers
			// find the tag either way.
			if ( String.IsNullOrEmpty( strValue ) == true )
				{
				xmlOutput.WriteStartElement( strName );
				xmlOutput.WriteEndElement();
				}
			else
				{
				xmlOutput.WriteStartElement( strName );
				xmlOutput.WriteString( strValue );
				xmlOutput.WriteEndElement();
				}
			}
		}
	}
