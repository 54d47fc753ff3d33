using WelmeLio.Core.WPFGUI.Controls.ColorPicker.Interface;

namespace WelmeLio.Core.WPFGUI.Controls.ColorPicker.Models
{
    /// <summary>
    /// Reads the colour state of its storage as channels on the 0..255 scale.
    /// </summary>
    public class NotifyableColor
    {
        private readonly IColorStateStorage _storage;

        public NotifyableColor(IColorStateStorage colorStateStorage)
        {
            _storage = colorStateStorage;
        }

        public double A => _storage.ColorState.A * 255;
        public double RGB_R => _storage.ColorState.RGB_R * 255;
        public double RGB_G => _storage.ColorState.RGB_G * 255;
        public double RGB_B => _storage.ColorState.RGB_B * 255;
    }
}
