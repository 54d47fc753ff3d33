/*
 * Moves external editor commands between the settings tree and an EditorCmdCollection: each editor
 * is a child under "Editors" keyed by its name, holding Extension, ExePath and CommandLine values.
 */
using System.Collections.Generic;
using WelmeLio.Core.Forms.ExternalEditor;
using WelmeLio.Core.Architecture.Settings;
using WelmeLio.Core.Forms.Collections;

namespace WelmeLio.Core.Forms.SettingsSpecialised
{
  public static class Editors
  {
    public static void LoadEditors(Setting ssSettings, EditorCmdCollection eccTarget)
    {
      foreach (KeyValuePair<string, Setting> kvpSetting in ssSettings.AddPath("Editors").Children)
      {
        EditorCmd ecEditor;

        ecEditor = eccTarget.Add(kvpSetting.Key);

        // A value missing from the stored editor reads back as an empty string.
        ecEditor.Extension = kvpSetting.Value.GetValue<string>("Extension", string.Empty);
        ecEditor.ExePath = kvpSetting.Value.GetValue<string>("ExePath", string.Empty);
        ecEditor.CommandLine = kvpSetting.Value.GetValue<string>("CommandLine", string.Empty);
      }
    }

    public static void SaveEditors(Setting ssSettings, EditorCmdCollection eccSource)
    {
      Setting ssRoot = ssSettings.AddPath("Editors");

      // Clearing first means editors removed from the collection do not survive in the saved tree.
      ssRoot.Children.Clear();

      foreach (EditorCmd ecEditor in eccSource)
      {
        Setting ssEditor;

        ssEditor = ssRoot.AddPath(ecEditor.Name);

        ssEditor["Extension"] = ecEditor.Extension;
        ssEditor["ExePath"] = ecEditor.ExePath;
        ssEditor["CommandLine"] = ecEditor.CommandLine;
      }
    }
  }
}
