using System;

namespace WelmeLio.Core.Text.SerialObject.SerialXML.Model
{
    /// <summary>
    /// The branch handed back to the owner of a captured branch. The text of the branch is already
    /// consumed; calling Read decodes it as an ordinary serialization of its declared member type.
    /// </summary>
    public class XmlBranchBody
    {
        private readonly Func<object> _read;

        internal XmlBranchBody(Func<object> read)
        {
            _read = read;
        }

        /// <summary>
        /// Each call runs the supplied read again rather than keeping its result; with no read it
        /// returns null.
        /// </summary>
        public object Read()
        {
            if (_read == null)
                return null;

            return _read();
        }
    }
}
