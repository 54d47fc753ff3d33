using System;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Helper
{
    /// <summary>
    /// Recognises cell content that can be opened, such as a web address.
    /// </summary>
    public static class ContentHelper
    {
        /// <summary>
        /// The address when the whole text is an absolute http, https, ftp or mailto address;
        /// otherwise null.
        /// </summary>
        public static string CheckForLink(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;

            string candidate = text.Trim();
            if (!Uri.TryCreate(candidate, UriKind.Absolute, out Uri uri))
                return null;

            switch (uri.Scheme)
            {
                case "http":
                case "https":
                case "ftp":
                case "mailto":
                    return uri.AbsoluteUri;
                default:
                    return null;
            }
        }
    }
}
