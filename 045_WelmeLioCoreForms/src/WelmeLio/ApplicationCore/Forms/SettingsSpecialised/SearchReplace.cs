/*
 * Copies the options of a search and replace dialog to and from a Setting node, obtained through
 * AddPath with the given path. Both methods use the same key names. The replace history is read
 * and written only when bIncReplace is true. Missing values load as an empty history, false flags
 * and the Normal search method.
 */
using WelmeLio.Core.Settings;
using WelmeLio.Core.Forms.Dialogs;

namespace WelmeLio.ApplicationCore.Forms.SettingsSpecialised
{
    /// <summary>Loads and saves the settings of the search and replace dialog</summary>
    public class SearchReplace
    {
        #region Statics
        public static void SearchReplace_LoadSettings(Setting ssSettings, string strPath, 
            WelmeLio.Core.Forms.Dialogs.SearchReplace srdSearchReplace, bool bIncReplace)
        {
            Setting ssNew = ssSettings.AddPath(strPath);

            srdSearchReplace.FindWhatMRU = ssNew.GetValue<string>("FindWhatMRU", string.Empty);
            if (bIncReplace == true)
                srdSearchReplace.ReplaceWithMRU = ssNew.GetValue<string>("ReplaceWithMRU", string.Empty);
            srdSearchReplace.WholeWordOnly = ssNew.GetValue<bool>("WholeWordOnly", false);
            srdSearchReplace.MatchCase = ssNew.GetValue<bool>("MatchCase", false);
            srdSearchReplace.SearchMeathod = ssNew.GetValue<WelmeLio.Core.Forms.Dialogs.SearchReplace.Meathod>("Meathod", 
                WelmeLio.Core.Forms.Dialogs.SearchReplace.Meathod.Normal);
        }

        public static void SearchReplace_SaveSettings(Setting ssSettings, string strPath,
            WelmeLio.Core.Forms.Dialogs.SearchReplace srdSearchReplace, bool bIncReplace)
        {
            Setting ssNew = ssSettings.AddPath(strPath);

            // The node's existing children are cleared first. When bIncReplace is false, no
            // ReplaceWithMRU is written afterwards.
            ssNew.Children.Clear();
            ssNew["FindWhatMRU"] = srdSearchReplace.FindWhatMRU;
            if (bIncReplace == true)
                ssNew["ReplaceWithMRU"] = srdSearchReplace.ReplaceWithMRU;
            ssNew["WholeWordOnly"] = srdSearchReplace.WholeWordOnly;
            ssNew["MatchCase"] = srdSearchReplace.MatchCase;
            ssNew["Meathod"] = srdSearchReplace.SearchMeathod;
        }
        #endregion
    } // SearchReplace
} // WelmeLio.ApplicationCore.Forms.SettingsSpecialised
