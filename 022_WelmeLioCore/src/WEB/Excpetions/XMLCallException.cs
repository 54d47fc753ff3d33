/*
 * Declares a serializable exception type that adds no state and passes each constructor straight
 * to Exception.
 */
namespace WelmeLio.Core.WEB.Excpetions
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class XmlCallException : Exception
    {
        public XmlCallException()
        { }

        public XmlCallException(string message)
            : base(message)
        { }

        public XmlCallException(string message, Exception inner)
            : base(message, inner)
        { }

        /// <summary>
        /// Rebuilds the exception during deserialization; the base class restores all state because
        /// none is added here.
        /// </summary>
        protected XmlCallException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context) { }
    }
}
