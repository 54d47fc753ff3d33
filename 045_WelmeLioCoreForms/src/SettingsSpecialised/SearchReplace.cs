/*
 * Copies find/replace dialog options between a settings node at strPath and a
 * Dialogs.Search.SearchReplace instance, and the load and save methods use the same keys. Both
 * methods take bIncReplace, and the replace-with history is read or written only when it is true,
 * so a caller should pass the same flag to each.
 */
using WelmeLio.Core.Forms.Dialogs.Search;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.Text.Helper;

namespace WelmeLio.Core.Forms.SettingsSpecialised
{
    /// <summary>
    /// For storing and managing settings to do with find/replace search settings
    /// </summary>
    public class SearchReplace
    {
	    /// <summary>
	    /// Loads settings from the user profile file
	    /// </summary>
	    public static void SearchReplace_LoadSettings(Architecture.Settings.Setting ssSettings, string strPath, Dialogs.Search.SearchReplace srdSearchReplace, bool bIncReplace)
	    {
		    Architecture.Settings.Setting ssLoad = ssSettings.AddPath(strPath);

            srdSearchReplace.FindWhatMRU = ssLoad.GetValue<string>("FindWhatMRU", string.Empty);

		    if (bIncReplace)
		    {
			    srdSearchReplace.ReplaceWithMRU = ssLoad.GetValue<string>("ReplaceWithMRU", string.Empty);
		    }

		    srdSearchReplace.WholeWordOnly = ssLoad.GetValue<bool>("WholeWordOnly", false);
		    srdSearchReplace.MatchCase = ssLoad.GetValue<bool>("MatchCase", false);

		    // RegEx is the fallback handed to GetValue when no method is stored.
		    srdSearchReplace.SearchMeathod = ssLoad.GetValue<TextSearch.Meathod>("Meathod", TextSearch.Meathod.RegEx);
	    }

	    /// <summary>
	    /// Saves settings to the user profile file
	    /// </summary>
	    public static void SearchReplace_SaveSettings(Architecture.Settings.Setting ssSettings, string strPath, Dialogs.Search.SearchReplace srdSearchReplace, bool bIncReplace)
        {
		    Architecture.Settings.Setting ssSave = ssSettings.AddPath(strPath);
		    // Clearing the children first drops keys left by earlier saves, so a save without the
		    // replace flag leaves no old ReplaceWithMRU behind.
		    ssSave.Children.Clear();

		    ssSave["FindWhatMRU"] = srdSearchReplace.FindWhatMRU;

		    if (bIncReplace)
		    {
			    ssSave["ReplaceWithMRU"] = srdSearchReplace.ReplaceWithMRU;
		    }

		    ssSave["WholeWordOnly"] = srdSearchReplace.WholeWordOnly;
		    ssSave["MatchCase"] = srdSearchReplace.MatchCase;

		    // The "Meathod" key must match the one the load method reads, or saved values are
		    // lost.
		    ssSave["Meathod"] = srdSearchReplace.SearchMeathod;
	    }

	    // ---------------------------------
    }
}
