using System.Windows.Media;

// ReSharper disable once CheckNamespace
namespace WelmeLio.Core.WPFGUI.Messages
{
    // Messages from a view model to show a chooser dialog
    public class MsgShowChooseColor
    {
        public MsgShowChooseColor()
        {
            // Blue is the starting colour when the caller sets none.
            Color = Colors.Blue;
            ShowAlpha = false;
        }

        // Optional title for the dialog
        public string Title { get; set; }

        // The colour chosen by the user in RGBA form (non pre-multiplied)
        public Color Color { get; set; }

        // If true, shows the alpha channel, otherwise, existing alpha is kept and remains unchanged
        public bool ShowAlpha { get; set; }

        // User choice - proceed beyond the dialog
        public bool Proceed { get; set; }
    }
}
