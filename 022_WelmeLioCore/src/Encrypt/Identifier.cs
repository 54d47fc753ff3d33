using System.Security.Cryptography;
using System.Text;

namespace WelmeLio.Core.Encrypt
{
    public static class Identifier
    {
        /// <summary>
        /// MD5 of the UTF-8 text as 32 hex digits, upper or lower case.
        /// </summary>
        public static string CreateMD5Hash(string strSource, bool bUpperCase)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] abHash = md5.ComputeHash(Encoding.UTF8.GetBytes(strSource ?? string.Empty));
                StringBuilder sbRet = new StringBuilder(abHash.Length * 2);

                foreach (byte b in abHash)
                    sbRet.Append(b.ToString(bUpperCase ? "X2" : "x2"));

                return sbRet.ToString();
            }
        }
    }
}
