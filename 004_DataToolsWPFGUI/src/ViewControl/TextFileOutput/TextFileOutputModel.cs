using DataTools.Engine.Operation.Definition.Shared;
using WelmeLio.Core.MVVM.ViewModel;

namespace DataTools.WPFGUI.ViewControl.TextFileOutput
{
    /// <summary>
    /// View model of the delimiters an output text file is written with; edits go straight to the
    /// operation's delimiters.
    /// </summary>
    public class TextFileOutputModel : BaseViewModel
    {
        private readonly TextFileDelimeters _delimeters;

        public TextFileOutputModel(TextFileDelimeters delimeters)
        {
            _delimeters = delimeters;
        }

        public TextFileDelimeters Delimeters => _delimeters;
    }
}
