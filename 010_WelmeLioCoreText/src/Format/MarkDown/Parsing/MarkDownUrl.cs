using WelmeLio.Core.WEB.Markup.HTML.Common;
using System;
using System.Text;
using HTMLText = WelmeLio.Core.Text.Serialisation.Markup.HTML.Common.HTMLText;

namespace WelmeLio.Core.Text.Format.MarkDown.Parsing
{
    #region Class
    /// <summary>Percent encodes markdown link and image targets when rendering HTML output.</summary>
    /// <remarks>Entity references are decoded first, so <c>&amp;amp;</c> becomes <c>&amp;</c> before encoding. Characters already expressed as percent triplets and the safe URL character set are passed through unchanged.</remarks>
    internal static class MarkDownUrl
    {
        #region Members
        /// <summary>Characters kept verbatim when rendering.</summary>
        private const string _safe = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-._~:/?#[]@!$&'()*+,;=";
        #endregion

        #region Methods
        /// <summary>Encodes a link or image target for HTML output.</summary>
        public static string Encode(string value)
        {
            // Null and empty input both yield an empty string, so callers never receive null.
            if (string.IsNullOrEmpty(value)) { return string.Empty; }
            // Decoding comes before encoding so that an entity such as &amp;amp; is encoded as the
            // character it stands for, not as its literal text.
            value = HTMLText.HtmlDecode(value);
            StringBuilder b = new StringBuilder(value.Length + 8);
            int i = 0;
            while (i < value.Length)
            {
                // An existing triplet such as %2F is copied as is and never encoded twice. A '%'
                // without two hex digits after it falls through and becomes %25.
                if (value[i] == '%' && i + 2 < value.Length && IsHex(value[i + 1]) && IsHex(value[i + 2]))
                {
                    b.Append(value, i, 3);
                    i += 3;
                }
                else
                {
                    // A surrogate pair is encoded as one code point, which gives four UTF-8 bytes.
                    int len = char.IsSurrogatePair(value, i) ? 2 : 1;
                    if (len == 1 && value[i] < 128 && _safe.IndexOf(value[i]) >= 0) { b.Append(value[i]); i++; }
                    else
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(value.Substring(i, len));
                        // Each byte becomes an uppercase triplet, so é (C3 A9) is written as
                        // %C3%A9.
                        for (int n = 0; n < bytes.Length; n++) { b.Append('%'); b.Append(bytes[n].ToString("X2")); }
                        i += len;
                    }
                }
            }
            return b.ToString();
        }

        /// <summary>Indicates whether a character is a hexadecimal digit.</summary>
        private static bool IsHex(char c)
        {
            if (c >= '0' && c <= '9') { return true; }
            if (c >= 'a' && c <= 'f') { return true; }
            if (c >= 'A' && c <= 'F') { return true; }
            return false;
        }
        #endregion
    }
    #endregion
}
