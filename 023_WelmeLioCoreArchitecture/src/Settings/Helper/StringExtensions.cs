/*
 * Encrypts a string to Base64 TripleDES ciphertext and back with a key string. Both methods derive
 * the same key and IV from that string, so text encrypted with one key decrypts only with the same
 * key.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace WelmeLio.Core.Architecture.Settings.Helper
{
	public static class StringExtensions
		{
		public static string Encrypt(this string strEncrypt, string strKey)
			{
			MD5CryptoServiceProvider	md5 = new MD5CryptoServiceProvider();
			byte[]						k1, k2, res;

			TripleDESCryptoServiceProvider Des = new TripleDESCryptoServiceProvider();

			// The cipher key is the MD5 of the key text wrapped in fixed text, and the IV is the
			// MD5 of the bare key; Decrypt repeats this exactly.
			k1 = md5.ComputeHash(Encoding.ASCII.GetBytes("SALT_PREFIX_PLACEHOLDER" + strKey + "SALT_SUFFIX_PLACEHOLDER"));
			k2 = md5.ComputeHash(Encoding.ASCII.GetBytes(strKey));
			res = Encoding.UTF8.GetBytes(strEncrypt);

			try
				{
			return Convert.ToBase64String(Des.CreateEncryptor(k1, k2).TransformFinalBlock(res, 0, res.Length));
					}
			catch(Exception)
					{
				// An error during the cipher step gives an empty string instead of an exception.
				return string.Empty;
					}
			}

		public static string Decrypt(this string strDecrypt, string strKey)
			{
			// A null or empty key or input gives an empty string without any cipher work.
			if (string.IsNullOrEmpty(strKey) == false && string.IsNullOrEmpty(strDecrypt) == false )
				{
				MD5CryptoServiceProvider	md5 = new MD5CryptoServiceProvider();
				byte[]						k1, k2, res;

				TripleDESCryptoServiceProvider Des = new TripleDESCryptoServiceProvider();

				k1 = md5.ComputeHash(Encoding.ASCII.GetBytes("SALT_PREFIX_PLACEHOLDER" + strKey + "SALT_SUFFIX_PLACEHOLDER"));
				k2 = md5.ComputeHash(Encoding.ASCII.GetBytes(strKey));
				res = Convert.FromBase64String(strDecrypt);

				try
					{
					byte[] result = Des.CreateDecryptor(k1, k2).TransformFinalBlock(res, 0, res.Length);

					return Encoding.UTF8.GetString(result);
					}
				catch(Exception)
					{
					}
				}

			return string.Empty;
			}
		}
}
