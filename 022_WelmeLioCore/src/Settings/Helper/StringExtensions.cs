/*
 * Encrypts a string with TripleDES to Base64 text and reverses it, deriving key and IV by
 * MD5-hashing the caller's key string. The key comes from that string wrapped in fixed text, the
 * IV from the string alone. Text is UTF-8 encoded, so Decrypt with the same key string returns the
 * original text.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace WelmeLio.Core.Settings.Helper
    {
    public static class StringExtensions
        {
        public static string Encrypt(this string strEncrypt, string strKey)
            {
            MD5CryptoServiceProvider hasher;
            byte[] abKey;
            byte[] abIV;
            TripleDESCryptoServiceProvider provTDES;
            byte[] aInput;

            hasher = new MD5CryptoServiceProvider();
            abKey = hasher.ComputeHash(Encoding.ASCII.GetBytes("-1x@" + strKey + "'p9#"));
            abIV = hasher.ComputeHash(Encoding.ASCII.GetBytes(strKey));
            provTDES = new TripleDESCryptoServiceProvider();
            aInput = Encoding.UTF8.GetBytes(strEncrypt);

            try
                {
                return Convert.ToBase64String(
                    provTDES.CreateEncryptor(abKey, abIV).TransformFinalBlock(aInput, 0, aInput.Length));
                }
            catch (Exception) { }

            return string.Empty;
            }

        public static string Decrypt(this string strDecrypt, string strKey)
            {
            // An empty or null key or input returns empty before any hashing or decryption.
            if (string.IsNullOrEmpty(strKey) || string.IsNullOrEmpty(strDecrypt))
                return string.Empty;

            MD5CryptoServiceProvider hasher;
            byte[] abKey;
            byte[] abIV;
            TripleDESCryptoServiceProvider provTDES;
            byte[] aInput;
            byte[] aDecrypt;

            hasher = new MD5CryptoServiceProvider();
            abKey = hasher.ComputeHash(Encoding.ASCII.GetBytes("-1x@" + strKey + "'p9#"));
            abIV = hasher.ComputeHash(Encoding.ASCII.GetBytes(strKey));
            provTDES = new TripleDESCryptoServiceProvider();
            // Base64 conversion runs outside the try, so malformed input raises FormatException,
            // while a failure during decryption returns an empty string.
            aInput = Convert.FromBase64String(strDecrypt);

            try
                {
                aDecrypt = provTDES.CreateDecryptor(abKey, abIV).TransformFinalBlock(aInput, 0, aInput.Length);
                return Encoding.UTF8.GetString(aDecrypt);
                }
            catch (Exception) { }

            return string.Empty;
            }
        }
    }
