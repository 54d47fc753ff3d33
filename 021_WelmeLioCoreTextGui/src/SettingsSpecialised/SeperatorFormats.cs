using System;
using System.Linq;
using WelmeLio.Core.Settings;
using WelmeLio.Core.Text.Gui.TabularParser;

namespace WelmeLio.Core.Text.Gui.SettingsSpecialised
{
    /// <summary>
    /// Responsible for saving a SeperatorFormat collection to settings and loading it back in
    /// </summary>
    public static class SeperatorFormats
    {
        /// <summary>
        /// Loads the seperator formats from user settings
        /// </summary>
        /// <param name="ssSettings">User setting interface</param>
        /// <param name="eccTarget">Target SeperatorFormat collection – formats are added to this</param>
        public static void LoadFormats(Setting ssSettings, TabularParser.FormatList.SeperatorFormatCollection eccTarget)
        {
            /***  GET NODE ***/
            Setting ssForms = ssSettings.AddPath("ClipboardFormats");

            foreach (var subSS in ssForms.Children)
            {
                // Formats are appended to the target without clearing it first, so loading into a
                // collection that already has entries adds to it.
                var newFrm = eccTarget.Add(subSS.Value.GetValue("Name", "Unknown"));

                newFrm.FieldOpen = subSS.Value.GetValue("FieldOpen", string.Empty);
                newFrm.FieldClose = subSS.Value.GetValue("FieldClose", string.Empty);
                newFrm.FieldSeparate = subSS.Value.GetValue("FieldSeparate", string.Empty);
                newFrm.AlwaysSurround = subSS.Value.GetValue("AlwaysSurround", false);
                // A format saved without these keys loads with a header and as a default.
                newFrm.IncludeHeader = subSS.Value.GetValue("IncludeHeader", true);
                newFrm.Default = subSS.Value.GetValue("Default", true);
            }
        }

        /// <summary>
        /// Saves the seperator formats for user settings
        /// </summary>
        /// <param name="ssSettings">User setting interface</param>
        /// <param name="eccSource">Source SeperatorFormat collection</param>
        public static void SaveFormats(Setting ssSettings, TabularParser.FormatList.SeperatorFormatCollection eccSource)
        {
            Setting ssNode;
            Setting ssForms;
            int intCounter = 1;

            /***  GET NODE ***/
            ssForms = ssSettings.AddPath("ClipboardFormats");

            /***  REMOVE OLD FORMATS  ***/
            ssForms.Children.Clear();

            foreach (var item in eccSource)
            {
                // Nodes are renumbered from 1 on every save, so the number in a node name is a
                // position and not a lasting identifier.
                ssNode = ssForms.AddPath(string.Format("Format_{0}", intCounter));

                ssNode["Name"] = item.Name;
                ssNode["FieldOpen"] = item.FieldOpen;
                ssNode["FieldClose"] = item.FieldClose;
                ssNode["FieldSeparate"] = item.FieldSeparate;
                ssNode["AlwaysSurround"] = item.AlwaysSurround;
                ssNode["IncludeHeader"] = item.IncludeHeader;
                ssNode["Default"] = item.Default;

                intCounter++;
            }
        }

        /// <summary>
        /// Cleans the name avaiable (clip-in) – turns spaces to underscores and ignores other invalid characters
        /// </summary>
        /// <param name="strIn">Name submitted</param>
        /// <returns>String cleaned</returns>
        internal static string CleanNameIn(string strIn)
        {
            var strTemp = System.Text.RegularExpressions.Regex.Replace(strIn, @"\s", "_", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            // Only ASCII letters, digits and underscores survive, so accented letters are dropped
            // and a name of only symbols becomes empty. Example: "Tab (TSV)" becomes "Tab_TSV".
            return System.Text.RegularExpressions.Regex.Replace(strTemp, @"[^A-Z0-9_]", string.Empty, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Cleans the name available (clip-out) – turns underscores to spaces so presentable
        /// </summary>
        /// <param name="strOut">Name submitted</param>
        /// <returns>String cleaned</returns>
        internal static string CleanNameOut(string strOut)
        {
            // This is not an exact inverse of CleanNameIn: "My Format" goes in as "My_Format" and
            // comes out as "My Format", but a name that held a real underscore also comes out with
            // a space.
            return strOut.Replace("_", " ");
        }
    }
}
