using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.SerialObject.SerialXML.Model
{
    /// <summary>
    /// The write-side context handed to each branch. Decides who
    /// serializes; the branch decides how.
    /// </summary>
    public class XmlBranchWrite
    {
        private readonly object _value;

        private readonly Type _declared;

        private readonly string _tag;

        // Delegates into the core writer.
        private readonly Action<string, IDictionary<string, string>> _empty;

        private readonly Action<object, string> _writeObject;

        /// <summary>
        /// Set by Empty or Object even when their delegate is null. A branch's call counts as
        /// handling the value even if nothing is written.
        /// </summary>
        private bool _handled;

        internal XmlBranchWrite(
            object value,
            Type declared,
            string tag,
            Action<string, IDictionary<string, string>> empty,
            Action<object, string> writeObject)
        {
            _value = value;
            _declared = declared;
            // A null tag becomes an empty string, so Tag is never null.
            _tag = tag ?? string.Empty;
            _empty = empty;
            _writeObject = writeObject;
        }

        /// <summary>
        /// The object being written; may be null.
        /// </summary>
        public object Value
        {
            get { return _value; }
        }

        /// <summary>
        /// The declared/runtime type of the member (as the serializer computes it).
        /// </summary>
        public Type Declared
        {
            get { return _declared; }
        }

        /// <summary>
        /// The tag name the element would have.
        /// </summary>
        public string Tag
        {
            get { return _tag; }
        }

        internal bool Handled
        {
            get { return _handled; }
        }

        /// <summary>
        /// Branch emits the element as an empty tag with the given attributes.
        /// </summary>
        public void Empty(string name, IDictionary<string, string> attributes)
        {
            _handled = true;
            if (_empty == null)
            {
                return;
            }
            // The attributes are passed on as given and may be null.
            _empty(name, attributes);
        }

        /// <summary>
        /// Branch nests Core's object serializer under the element.
        /// </summary>
        public void Object(string name)
        {
            _handled = true;
            if (_writeObject == null)
            {
                return;
            }
            // Always writes the stored value; only the element name can vary.
            _writeObject(_value, name);
        }
    }
}
