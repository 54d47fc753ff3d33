using DataTools.Engine.Operation.Definition.Shared;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.Text.Helper;
using WelmeLio.Core.Text.TextFile;

namespace DataTools.WPFGUI.ViewControl.TextFileInput
{
    /// <summary>
    /// View model of the delimiters a source text file is read with; edits go straight to the
    /// operation's delimiters.
    /// </summary>
    public class TextFileSourceModel : BaseViewModel
    {
        private readonly TextFileDelimeters _delimeters;
        private readonly ListEntryCollection<TextFileEncoding.EncodingSupported> _encodings = new ListEntryCollection<TextFileEncoding.EncodingSupported>();

        public TextFileSourceModel(TextFileDelimeters delimeters)
        {
            _delimeters = delimeters;
        }

        public TextFileDelimeters Delimeters => _delimeters;

        /// <summary>
        /// The encodings a file can be read with.
        /// </summary>
        public ListEntryCollection<TextFileEncoding.EncodingSupported> Encodings => _encodings;
    }
}
