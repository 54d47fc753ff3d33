using WelmeLio.Core.MVVM.EntityRelationship.Implimentation;
using WelmeLio.Core.WPFGUI.Controls.ColorPicker.Interface;
using WelmeLio.Core.WPFGUI.Controls.ColorPicker.Models;
using System;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.Areas.ChooseColor
{
    /// <summary>
    /// Class to represent the model.
    /// </summary>
    public class ChooseColorDialogModel : BaseViewModel, IColorStateStorage
    {
        private Color _selectedColor = Colors.White;
        private ColorState _colorState;
        private bool _showAlpha;
        private double _smallChange = 1.0;
        private PickerType _pickerType = PickerType.HSL;

        private readonly NotifyableColor _notifyableColor;
        private bool _updatingState;

        /// <inheritdoc />
        public ChooseColorDialogModel()
        {
            _notifyableColor = new NotifyableColor(this);
        }

        /// <inheritdoc />
        public void Close()
        {
            // No op.
        }

        /// <summary>
        /// Gets or sets the color that is being modified or set by the user.
        /// </summary>
        public Color SelectedColor
        {
            get => _selectedColor;
            set
            {
                if (!Equals(_selectedColor, value))
                {
                    _selectedColor = value;

                    // Skipped while ColorState is driving the change, so the two setters do not
                    // feed each other in a loop.
                    if (!_updatingState)
                    {
                        // Pushes the new colour into the colour state as channels scaled to 0..1,
                        // e.g. R 128 gives 128/255 ≈ 0.502; alpha is forced to 1 when alpha is
                        // hidden.
                        _colorState.SetARGB(
                            _showAlpha ? _selectedColor.A / 255.0 : 1.0,
                            _selectedColor.R / 255.0,
                            _selectedColor.G / 255.0,
                            _selectedColor.B / 255.0);

                        RaisePropertyChanged("ColorState");
                    }

                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected color state.
        /// </summary>
        public ColorState ColorState
        {
            get => _colorState;
            set
            {
                if (!Equals(_colorState, value))
                {
                    // Guards the SelectedColor call below from writing back into the colour state
                    // it came from.
                    _updatingState = true;

                    _colorState = value;
                    // Rebuilds the colour from 0..255 channels, rounding each, e.g. 127.6 gives
                    // 128; alpha is 255 when alpha is hidden.
                    SelectedColor = Color.FromArgb(
                            (byte)Math.Round(_showAlpha ? _notifyableColor.A : 255.0),
                            (byte)Math.Round(_notifyableColor.RGB_R),
                            (byte)Math.Round(_notifyableColor.RGB_G),
                            (byte)Math.Round(_notifyableColor.RGB_B));

                    // The flag must be cleared afterwards or later SelectedColor changes would
                    // stop updating the colour state.
                    _updatingState = false;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the small change amount.
        /// </summary>
        public double SmallChange
        {
            get => _smallChange;
            set => SetAndNotify(ref _smallChange, value);
        }

        /// <summary>
        /// Gets or sets whether to show the alpha channel.
        /// </summary>
        public bool ShowAlpha
        {
            get => _showAlpha;
            set => SetAndNotify(ref _showAlpha, value);
        }

        /// <summary>
        /// Gets or sets the current picker type.
        /// </summary>
        public PickerType PickerType
        {
            get => _pickerType;
            set => SetAndNotify(ref _pickerType, value);
        }
    }
}
