using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.SerialObject.SerialXML.Model
{
    /// <summary>
    /// The element a read branch opens on. The name and attributes are the raw text of the element,
    /// exactly as it stood, so a handler reads those the file itself wrote.
    /// </summary>
    public class XmlBranchOpen
    {
        private string _name;
        private readonly Dictionary<string, string> _attributes;
        private readonly bool _isEmpty;
        private readonly Type _expected;

        internal XmlBranchOpen(string name, Dictionary<string, string> attributes, bool isEmpty, Type expected)
        {
            // A null name becomes empty, so Name is never null.
            _name       = name ?? string.Empty;
            // A null map becomes an empty ordinal one, so a handler can always add to or drop from
            // Attributes.
            _attributes = attributes ?? new Dictionary<string, string>(StringComparer.Ordinal);
            _isEmpty    = isEmpty;
            _expected   = expected;
        }

        public string Name
        {
            get => _name;
            // A handler may rename the element; the element is then bound under the new name.
            set => _name = value ?? string.Empty;
        }

        /// <summary>
        /// The raw attributes of the element as it stood in the file. Working on these is how a handler
        /// renames or drops a property rather than repeating the whole element in its own text.
        /// </summary>
        public Dictionary<string, string> Attributes => _attributes;

        /// <summary>
        /// True for a self-closing element; a captured branch is then rebuilt as "&lt;name
        /// .../&gt;" with no inner text.
        /// </summary>
        public bool IsEmpty => _isEmpty;

        /// <summary>
        /// The type read elements open on to know the object they make, already worked out from the
        /// member and its parent. Null where it could not be worked out.
        /// </summary>
        public Type Expected => _expected;
    }
}
