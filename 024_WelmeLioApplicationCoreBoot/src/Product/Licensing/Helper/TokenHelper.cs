/*
 * Signs and verifies tokens. Every version number, including 0, uses SHA256, and verification
 * always checks against the 2017 token public key, so the version argument does not change the
 * result.
 */
using System;
using WelmeLio.Core.Encrypt;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;

namespace WelmeLio.ApplicationCore.Boot.Product.Licensing.Helper
	{
	public static class TokenHelper
		{
		public const Int32 CURRENT_VERSION = 0;
		public static String CreateSignature ( Int32 intVersion, String privateKey, String validationContent )
			{
			switch ( intVersion )
				{
				case 0:
				default:
					return Encryption.CreateSignatureSHA256( privateKey, validationContent );
				}
			}
		public static Boolean VerifySignature ( Int32 intVersion, String signature, String validationContent )
			{
			switch ( intVersion )
				{
				case 0:
				default:
					return Encryption.VerifySignatureSHA256( PublicKeys.TokenKey_2017, signature, validationContent );
				}
			}
		}
	}
