namespace WelmeLio.Core.Text.SerialObject.SerialXML.Model
{
    /// <summary>
    /// The result of a branch's opinion about a value during Read.
    /// </summary>
    public class XmlBranchReadResult
    {
        private readonly bool _hasValue;

        private readonly object _value;

        /// <summary>
        /// Instances come only from Pass or Value. Value(null) differs from Pass: HasValue is true
        /// with a null Item.
        /// </summary>
        private XmlBranchReadResult(bool hasValue, object value)
        {
            _hasValue = hasValue;
            _value = value;
        }

        /// <summary>
        /// The branch has no opinion; the outcome is null.
        /// </summary>
        public static XmlBranchReadResult Pass
        {
            get { return _pass; }
        }

        /// <summary>
        /// True if the branch produced an opinion; false if it passed.
        /// </summary>
        public bool HasValue
        {
            get { return _hasValue; }
        }

        /// <summary>
        /// The materialized object, if HasValue.
        /// </summary>
        public object Item
        {
            get { return _value; }
        }

        /// <summary>
        /// Describes a materialized value.
        /// </summary>
        public static XmlBranchReadResult Value(object value)
        {
            return new XmlBranchReadResult(true, value);
        }

        /// <summary>
        /// One shared instance serves every Pass; the type is immutable.
        /// </summary>
        private static readonly XmlBranchReadResult _pass = new XmlBranchReadResult(false, null);
    }
}
