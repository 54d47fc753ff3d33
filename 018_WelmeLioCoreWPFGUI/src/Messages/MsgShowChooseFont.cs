using WelmeLio.Core.WPFGUI.FontManagment.Model;

// ReSharper disable once CheckNamespace
namespace WelmeLio.Core.WPFGUI.Messages
{
    // Messages from a view model to show a chooser dialog
    public class MsgShowChooseFont
    {
        // Optional title for the dialog
        public string Title { get; set; }

        // The font information sent and a way to pass it back
        public FontInfo FontInfo { get; set; }

        // User choice - proceed beyond the dialog
        public bool Proceed { get; set; }
    }
}
