/*
 * Builds title strings for files, windows and the application from optional parts joined with " -
 * ". An asterisk marks unsaved changes. A null dirty flag counts as not dirty. The application
 * title also ends with a licence state read from the located licence service at each call.
 */
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using System.Windows;
using System.Text;

namespace WelmeLio.ApplicationCore.WPF.Helper
{
    public static class TitleHelper
    {
        // publics
        public static string MakeFileTitle(this string strDocumentName, bool? bDirty)
        {
            // Extension form without an area. For example, "Doc.txt".MakeFileTitle(true) gives
            // "Doc.txt*".
            return MakeFileTitle(string.Empty, strDocumentName, bDirty);
        }

        public static string MakeFileTitle(string areaName, string strDocumentName, bool? bDirty)
        {
            StringBuilder sb = new StringBuilder();

            if (string.IsNullOrEmpty(areaName) == false)
            {
                sb.Append(areaName);
            }

            if (string.IsNullOrEmpty(strDocumentName) == false)
            {
                // The separator is added only when an area name came first. ("Editor", "Doc.txt",
                // true) gives "Editor - Doc.txt*".
                if (sb.Length > 0)
                {
                    sb.Append(" - ");
                }

                sb.Append(strDocumentName);

                // The dirty marker is nested under the document check, so an empty document name
                // never shows an asterisk.
                if (bDirty ?? false)
                {
                    sb.Append("*");
                }
            }

            return sb.ToString();
        }

        public static string MakeWindowTitle(string areaName, bool? bDirty)
        {
            StringBuilder sb = new StringBuilder();

            if (string.IsNullOrEmpty(areaName) == false)
            {
                sb.Append(areaName);
            }

            if (bDirty ?? false)
            {
                // The leading space is kept even with an empty area name. ("Area", true) gives
                // "Area *", and ("", true) gives " *".
                sb.Append(" *");
            }

            return sb.ToString();
        }

        public static string MakeApplicationTitle(string productName, string documentName, bool? bDirty)
        {
            // Passes an empty window title, so only the product and document parts precede the
            // licence text.
            return MakeApplicationTitle(productName, string.Empty, documentName, bDirty);
        }

        public static string MakeApplicationTitle(string productName, string windowTitle, string documentName, bool? bDirty)
        {
            StringBuilder sb = new StringBuilder();

            // The licence is read before any text is built. A null PrimaryLicense is handled below
            // as not full.
            var license = ApplicationInstance.Current.Services.Locate<IAppLicenseService>().PrimaryLicense;

            if (string.IsNullOrEmpty(productName) == false)
            {
                sb.Append(productName);
                sb.Append(" - ");
            }

            if (string.IsNullOrEmpty(documentName) == false)
            {
                // The document comes before the window title in the result. ("Prod", "Win", "Doc",
                // true) with a full licence gives "Prod - Doc* - Win - Licensed".
                sb.Append(documentName);

                if (bDirty ?? false)
                {
                    sb.Append("*");
                }
                sb.Append(" - ");
            }

            if (string.IsNullOrEmpty(windowTitle) == false)
            {
                sb.Append(windowTitle);
                sb.Append(" - ");
            }

            if (license == null || license.IsFull() == false)
            {
                // Every part appended above ends with " - ", so the licence word always closes the
                // title. With all parts empty the result is just this word.
                sb.Append("EVALUATION");
            }
            else
            {
                sb.Append("Licensed");
            }

            return sb.ToString();
        }
    }
}
