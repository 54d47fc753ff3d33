using DataTools.Engine.Operation.Definition.Shared;
using WelmeLio.Core.MVVM.ViewModel;

namespace DataTools.WPFGUI.ViewControl.TextFileInput
{
    /// <summary>
    /// View model of the delimiters a source text file is read with; edits go straight to the
    /// operation's delimiters.
    /// </summary>
    public class TextFileSourceModel : BaseViewModel
    {
        private readonly TextFileDelimeters _delimeters;

        public TextFileSourceModel(TextFileDelimeters delimeters)
        {
            _delimeters = delimeters;
        }

        public TextFileDelimeters Delimeters => _delimeters;
    }
}
