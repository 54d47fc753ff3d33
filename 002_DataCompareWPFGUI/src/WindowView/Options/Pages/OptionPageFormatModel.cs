/*
 * Maps the default file format options onto settings paths under Defaults/. Each property reads
 * through the container's ApplicationSettings, passing the value shown when nothing is stored, and
 * its setter writes back under the identical path. The encoding and line-break lists are made once
 * with the page and handed out as those same instances.
 */
using DataCompare.WPFGUI.WindowView.Options.Pages.Shared;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.Helper;
using WelmeLio.Core.Text.TextFile;

namespace DataCompare.WPFGUI.WindowView.Options.Pages
{
    /// <summary>
    /// The options page for the default file format: the Defaults/* application settings that
    /// DataCompareResourceService.RefreshDefaultValues reads.
    /// </summary>
    public class OptionPageFormatModel : OptionPageBase
    {
        /// <summary>
        /// Built with the page and never replaced, so views bound to Encodings or LineBreaks keep
        /// one collection for the page's lifetime.
        /// </summary>
        private readonly ListEntryCollection<TextFileEncoding.EncodingSupported> _listEncodings = new ListEntryCollection<TextFileEncoding.EncodingSupported>();
        private readonly ListEntryCollection<LineBreak.Format> _listLineBreaks = new ListEntryCollection<LineBreak.Format>();

        public OptionPageFormatModel(WindowOptionsModel settingsContainer) : base(settingsContainer)
        {
        }

        public override string Title => "Format Settings";

        public TextFileEncoding.EncodingSupported Encoding
        {
            get => SettingsContainer.ApplicationSettings.GetValue("Defaults/Encoding", TextFileEncoding.EncodingSupported.UTF8_NOBOM);
            // The result of SetValue is dropped, and this setter raises no property change itself.
            set => SettingsContainer.ApplicationSettings.SetValue("Defaults/Encoding", value);
        }

        public LineBreak.Format CellSeparator
        {
            // The path keeps the spelling Seperator. Getter and setter must name the same string,
            // and a corrected spelling would no longer read values already stored under this one.
            get => SettingsContainer.ApplicationSettings.GetValue("Defaults/CellSeperator", LineBreak.Format.CRNL);
            set => SettingsContainer.ApplicationSettings.SetValue("Defaults/CellSeperator", value);
        }

        public LineBreak.Format LineSeparator
        {
            get => SettingsContainer.ApplicationSettings.GetValue("Defaults/LineSeperator", LineBreak.Format.CRNL);
            set => SettingsContainer.ApplicationSettings.SetValue("Defaults/LineSeperator", value);
        }

        public bool AppendExtraLine
        {
            get => SettingsContainer.ApplicationSettings.GetValue("Defaults/AppendExtraLine", false);
            set => SettingsContainer.ApplicationSettings.SetValue("Defaults/AppendExtraLine", value);
        }

        public ListEntryCollection<TextFileEncoding.EncodingSupported> Encodings => _listEncodings;

        public ListEntryCollection<LineBreak.Format> LineBreaks => _listLineBreaks;
    }
}
