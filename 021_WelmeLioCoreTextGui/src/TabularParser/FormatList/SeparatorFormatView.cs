namespace WelmeLio.Core.Text.Gui.TabularParser.FormatList
{
    /// <summary>
    /// Represents a view of a SeparatorFormat.
    /// </summary>
    public class SeparatorFormatView
    {
        /// <summary>
        /// The parent collection.
        /// </summary>
        private SeparatorFormatViewCollection _cmdViewCollection;

        /// <summary>
        /// The format being viewed.
        /// </summary>
        private readonly SeparatorFormat _editorCmd;

        /// <summary>
        /// Initializes a new instance of the <see cref="SeparatorFormatView"/> class.
        /// </summary>
        /// <param name="fsiSource">The source.</param>
        public SeparatorFormatView(SeparatorFormat fsiSource)
        {
            // The view holds a reference and copies nothing, so its getters always show the
            // current values of the format.
            _editorCmd = fsiSource;
        }

        /// <summary>
        /// Gets the format.
        /// </summary>
        public SeparatorFormat SeparatorFormat
        {
            get
            {
                return _editorCmd;
            }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name
        {
            get
            {
                return _editorCmd.Name;
            }
        }

        /// <summary>
        /// Gets the field open string.
        /// </summary>
        public string FieldOpen
        {
            get
            {
                return _editorCmd.FieldOpen;
            }
        }

        /// <summary>
        /// Gets the field close string.
        /// </summary>
        public string FieldClose
        {
            get
            {
                return _editorCmd.FieldClose;
            }
        }

        /// <summary>
        /// Gets the field seperator string.
        /// </summary>
        public string FieldSeparate
        {
            get
            {
                return _editorCmd.FieldSeparate;
            }
        }

        /// <summary>
        /// Gets a value indicating whether fields are always surrounded.
        /// </summary>
        public bool AlwaysSurround
        {
            get
            {
                return _editorCmd.AlwaysSurround;
            }
        }

        /// <summary>
        /// Gets a value indicating whether an implicit header should be produced.
        /// </summary>
        public bool IncludeHeader
        {
            get
            {
                return _editorCmd.IncludeHeader;
            }
        }

        /// <summary>
        /// Gets or sets the owner of this instance.
        /// </summary>
        internal SeparatorFormatViewCollection _Owner
        {
            get
            {
                return _cmdViewCollection;
            }

            set
            {
                // The view collection sets this when the view is inserted and clears it when the
                // view is removed.
                _cmdViewCollection = value;
            }
        }
    }
}
