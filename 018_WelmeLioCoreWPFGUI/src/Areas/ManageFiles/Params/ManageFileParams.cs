/*
 * Carries settings for the manage-files window: title, folder, extension filter, mode and optional
 * import/export callbacks. The window writes the chosen path back into FileName and sets Complete.
 */
using System;

using WelmeLio.Core.WPFGUI.Areas.ManageFiles.Constants;

namespace WelmeLio.Core.WPFGUI.Areas.ManageFiles.Params
{
	public class ManageFileParams
	{
		public string Title { get; set; }

		public string RootDirectory { get; set; }

		public string FileFilter { get; set; }

		public ManageMode Mode { get; set; }

		public string FileName { get; set; }

		/// <summary>
		/// Gets the folder; returning true makes the window rescan it.
		/// </summary>
		public Func<string, bool> ImportFileAction { get; set; }

		/// <summary>
		/// Gets the full paths of the selected files.
		/// </summary>
		public Func<string[], bool> ExportFileAction { get; set; }

		public bool Complete { get; set; }
	}
}
