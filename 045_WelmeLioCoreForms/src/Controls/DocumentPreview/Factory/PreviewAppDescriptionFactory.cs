/*
 * Picks the first preview helper in a caller-supplied list whose extension list contains the given
 * file extension, and returns null when no helper matches.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Forms.Controls.DocumentPreview.Helper;
using WelmeLio.Core.Forms.Controls.DocumentPreview.Interfaces;

namespace WelmeLio.Core.Forms.Controls.DocumentPreview.Factory
{
    public class PreviewAppDescriptionFactory
    {
        public static IPreviewHelper Create(string extension, List<IPreviewHelper> previewAppDescriptions)
        {
            IPreviewHelper preview = null;

            // Lowercases the extension and strips every dot, so ".DOCX" becomes "docx". Helper
            // extensions are compared exactly as stored, so they must be lowercase and dotless to
            // match.
            string strExt = extension.ToLower().Replace(".", string.Empty);
            foreach (IPreviewHelper helper in previewAppDescriptions)
            {
                foreach (string helperExtension in helper.Extensions)
                {
                    if (strExt == helperExtension)
                    {
                        preview = helper;
                        break;
                    }
                }

                if (preview != null)
                    break;
            }

            return preview;
        }
    }
}
