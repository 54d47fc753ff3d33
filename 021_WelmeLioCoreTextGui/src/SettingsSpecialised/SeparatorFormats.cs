namespace WelmeLio.Core.Text.Gui.SettingsSpecialised
{
    using System.Linq;
    using System.Text.RegularExpressions;
    using WelmeLio.Core.Architecture.Settings;
    using WelmeLio.Core.Text.Gui.TabularParser.FormatList;

    /// <summary>
    /// Static class containing methods relating to saving and restoring SeparatorFormats to and from settings.
    /// </summary>
    public static class SeparatorFormats
    {
        /// <summary>
        /// Loads SeparatorFormats from a Setting.
        /// </summary>
        /// <param name="ssSettings">The settings.</param>
        /// <param name="eccTarget">The format collection.</param>
        public static void LoadFormats(Setting ssSettings, SeparatorFormatCollection eccTarget)
        {
            // Formats are appended, not used to replace the target, so callers load into an empty
            // collection to avoid duplicates.
            foreach (Setting ssEach in ssSettings.AddPath("ClipboardFormats").Children.Select(kvp => kvp.Value))
            {
                // The name is passed through as stored and not made unique, so saved duplicates
                // come back as duplicates.
                SeparatorFormat sfmtNext = eccTarget.Add(ssEach.GetValue("Name", "Unknown"));
                sfmtNext.FieldOpen = ssEach.GetValue("FieldOpen", string.Empty);
                sfmtNext.FieldClose = ssEach.GetValue("FieldClose", string.Empty);
                // A missing separator loads as empty, which makes the format invalid.
                sfmtNext.FieldSeparate = ssEach.GetValue("FieldSeparate", string.Empty);
                sfmtNext.AlwaysSurround = ssEach.GetValue("AlwaysSurround", false);
                sfmtNext.IncludeHeader = ssEach.GetValue("IncludeHeader", true);
                // A missing Default key counts as true, and each later format that is marked
                // default clears the earlier ones, so the last such format keeps the flag.
                sfmtNext.Default = ssEach.GetValue("Default", true);
            }
        }

        /// <summary>
        /// Saves SeparatorFormats to a Setting.
        /// </summary>
        /// <param name="ssSettings">The settings.</param>
        /// <param name="eccSource">The format collection.</param>
        public static void SaveFormats(Setting ssSettings, SeparatorFormatCollection eccSource)
        {
            int nOrdinal = 1;
            Setting ssNext = ssSettings.AddPath("ClipboardFormats");
            // The old children are removed first so formats that were deleted do not remain in the
            // settings.
            ssNext.Children.Clear();
            foreach (SeparatorFormat ssEach in eccSource)
            {
                // The keys are numbered from 1 in list order, for example Format_1 and Format_2.
                Setting ssFormat = ssNext.AddPath(string.Format("Format_{0}", nOrdinal));
                ssFormat["Name"] = ssEach.Name;
                ssFormat["FieldOpen"] = ssEach.FieldOpen;
                ssFormat["FieldClose"] = ssEach.FieldClose;
                ssFormat["FieldSeparate"] = ssEach.FieldSeparate;
                ssFormat["AlwaysSurround"] = ssEach.AlwaysSurround;
                ssFormat["IncludeHeader"] = ssEach.IncludeHeader;
                ssFormat["Default"] = ssEach.Default;
                nOrdinal++;
            }
        }

        /// <summary>
        /// Cleans in.
        /// </summary>
        /// <param name="strIn">The in.</param>
        /// <returns>The cleaned version.</returns>
        internal static string CleanNameIn(string strIn)
        {
            // Whitespace runs become underscores and any other character outside letters, digits
            // and underscore is dropped; for example "Tab Separated!" becomes "Tab_Separated".
            return Regex.Replace(Regex.Replace(strIn, @"\s+", "_", RegexOptions.IgnoreCase), @"[^A-Z0-9_]", string.Empty, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Cleans the out.
        /// </summary>
        /// <param name="strOut">The out.</param>
        /// <returns>The cleaned version.</returns>
        internal static string CleanNameOut(string strOut)
        {
            // This reverses only the whitespace step, so characters that were dropped are not
            // restored.
            return strOut.Replace("_", " ");
        }
    }
}
