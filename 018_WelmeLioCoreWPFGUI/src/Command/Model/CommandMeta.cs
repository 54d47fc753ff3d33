namespace WelmeLio.Core.WPFGUI.Command.Model
{
    /// <summary>
    ///     Meta (presentation) info for an <see cref="System.Windows.Input.ICommand"/>.
    /// </summary>
    public class CommandMeta
    {
        private string _helpText;
        /// <summary>
        /// Base key only. SystemCommandMeta.GetCommandImage adds "-small" or "-large" to it to form
        /// the real resource key.
        /// </summary>
        private string _imageResource;


        /// <summary>
        ///     The image resource key, 
        /// </summary>
        public string ImageResource
        {
            get { return _imageResource; }
            set { _imageResource = value; }
        }


        /// <summary>
        ///     Help text, usually displayed when hovering over a button or menu item.
        /// </summary>
        public string HelpText
        {
            get { return _helpText; }
            set { _helpText = value; }
        }
    }
}
