using System;
using System.Windows.Input;
using WelmeLio.Core.WPFGUI.Command.Helper;

namespace WelmeLio.Core.WPFGUI.Command.Model
{
    /// <summary>
    ///     A routed command that has a bit more meta info.
    /// </summary>
    /// <description>
    ///     Easier use of <see cref="RoutedCommand"/> for use with VALMEMEX' UI's.
    ///     This implementation supports some basic icon and help features so
    ///     it can easier be used with component based UI's and without needing
    ///     a CommandRepository to keep track of the necessary resources. The CommandRepository
    ///     will still be compatible with all types.
    /// </description>
    public class RoutedVALMEMEXCommand : RoutedCommand
    {
        private string _helpText;
        private string _imageResource;
        /// <summary>
        /// Empty unless a constructor with an identity is used. CommandHelper.GetID falls back to
        /// the command Name when this is empty.
        /// </summary>
        private readonly string _identity = string.Empty;

        public RoutedVALMEMEXCommand()
        {
        }

        public RoutedVALMEMEXCommand(string name, Type ownerType)
            : base(name, ownerType)
        {
        }

        public RoutedVALMEMEXCommand(string name, string identity, Type ownerType)
            : base(name, ownerType)
        {
            _identity = identity;
        }

        public RoutedVALMEMEXCommand(string name, Type ownerType, InputGestureCollection inputGestures)
            : base(name, ownerType, inputGestures)
        {
        }

        public RoutedVALMEMEXCommand(string name, string identity, Type ownerType, InputGestureCollection inputGestures)
            : base(name, ownerType, inputGestures)
        {
            _identity = identity;
        }

        public string ID
        {
            get { return _identity; }
        }

        /// <summary>
        ///     Gets or sets the image resource (the image key).
        /// </summary>
        public string ImageResource
        {
            get { return _imageResource; }
            set { _imageResource = value; }
        }

        /// <summary>
        ///     Gets or sets the help text.
        /// </summary>
        public string HelpText
        {
            get { return _helpText; }
            set { _helpText = value; }
        }

        public string ImageResourceSmall
        {
            // The suffix is added even when no ImageResource is set, which gives "-small".
            // CommandHelper reads these only after checking that ImageResource is non-empty.
            get { return _imageResource + "-small"; }
        }

        public string ImageResourceLarge
        {
            get { return _imageResource + "-large"; }
        }

        public string InputGestureText
        {
            // Display text of the first KeyGesture only. Empty when the command has no key
            // gestures.
            get { return CommandHelper.FirstShortCut(this); }
        }
    }
}
