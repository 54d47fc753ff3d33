/*
 * Static entry points for XML encoding and decoding: every call builds a fresh XmlSerialiser and
 * forwards to the matching instance method. All serialisers share one lazily created
 * ObjectAccessorCache and the current TypeResolver. When no options are given, or null is given,
 * they also share one lazily created global OutputOptions. Overloads taking an IXmlBranch hand it
 * to the serialiser and the others pass null. Since only the cache, global options and resolver
 * outlive a call, a change to GlobalOptions affects every later call that does not supply its own
 * options.
 */
using System;
using System.IO;

using WelmeLio.Core.Text.SerialObject.SerialXML.Interface;
using WelmeLio.Core.Text.SerialObject.Accessor;
using WelmeLio.Core.Text.SerialObject.Shared.Interface;
using WelmeLio.Core.Text.SerialObject.Shared.Output;

namespace WelmeLio.Core.Text.SerialObject.SerialXML
{
    public static class XML
    {
        /// <summary>
        /// These backing fields stay null until their property is first read; from then on the
        /// cache and global options are created once and reused by every serialiser.
        /// </summary>
        static ObjectAccessorCache _accessorCache;
        static OutputOptions _optionsGlobal;
        static ITypeResolver _typeResolver;

        /// <summary>
        /// The lock on typeof(XML) makes two threads reading at the same time still share one
        /// instance; it covers only creation and the read, not later use of the returned object.
        /// </summary>
        public static ObjectAccessorCache AccessorCache { get { lock (typeof(XML)) return _accessorCache ?? (_accessorCache = new ObjectAccessorCache()); } }
        public static OutputOptions GlobalOptions { get { lock (typeof(XML)) return _optionsGlobal ?? (_optionsGlobal = new OutputOptions()); } }

        /// <summary>
        /// Read and written without the lock; null is passed on as is, and whatever is set applies
        /// to every serialiser created afterwards.
        /// </summary>
        public static ITypeResolver TypeResolver { get { return _typeResolver; } set { _typeResolver = value; } }

        #region Encode

        public static string Encode(object value)
        {
            return Create().Encode(value);
        }

        public static string Encode(object value, OutputOptions options)
        {
            return Create(options: options).Encode(value);
        }

        /// <summary>
        /// Branch overloads pass GlobalOptions explicitly because they take no options of their
        /// own.
        /// </summary>
        public static string Encode(object value, IXmlBranch branch)
        {
            return Create(GlobalOptions, branch).Encode(value);
        }

        public static string Encode(object value, OutputOptions options, IXmlBranch branch)
        {
            return Create(options, branch).Encode(value);
        }


        public static void EncodeTo(object value, TextWriter writer)
        {
            Create().EncodeTo(value, writer);
        }

        public static void EncodeTo(object value, TextWriter writer, OutputOptions options)
        {
            Create(options: options).EncodeTo(value, writer);
        }

        public static void EncodeTo(object value, TextWriter writer, IXmlBranch branch)
        {
            Create(GlobalOptions, branch).EncodeTo(value, writer);
        }

        public static void EncodeTo(object value, TextWriter writer, OutputOptions options, IXmlBranch branch)
        {
            Create(options, branch).EncodeTo(value, writer);
        }

        #endregion

        #region Decode

        public static object Decode(string source)
        {
            return Create().Decode(source);
        }

        public static object Decode(string source, Type type)
        {
            return Create().Decode(source, type);
        }

        public static object Decode(string source, IXmlBranch branch)
        {
            return Create(GlobalOptions, branch).Decode(source);
        }

        public static object Decode(string source, Type type, IXmlBranch branch)
        {
            return Create(GlobalOptions, branch).Decode(source, type);
        }


        public static T Decode<T>(string source)
        {
            return Create().Decode<T>(source);
        }

        public static T Decode<T>(string source, IXmlBranch branch)
        {
            return Create(GlobalOptions, branch).Decode<T>(source);
        }


        public static object DecodeFrom(TextReader reader)
        {
            return Create().DecodeFrom(reader);
        }

        public static object DecodeFrom(TextReader reader, Type type)
        {
            return Create().DecodeFrom(reader, type);
        }

        public static object DecodeFrom(TextReader reader, IXmlBranch branch)
        {
            return Create(GlobalOptions, branch).DecodeFrom(reader);
        }

        public static object DecodeFrom(TextReader reader, Type type, IXmlBranch branch)
        {
            return Create(GlobalOptions, branch).DecodeFrom(reader, type);
        }


        public static T DecodeFrom<T>(TextReader reader)
        {
            return Create().DecodeFrom<T>(reader);
        }

        public static T DecodeFrom<T>(TextReader reader, IXmlBranch branch)
        {
            return Create(GlobalOptions, branch).DecodeFrom<T>(reader);
        }


        public static object DecodeTo(string source, object target)
        {
            return Create().DecodeTo(source, target);
        }

        public static object DecodeTo(string source, object target, IXmlBranch branch)
        {
            return Create(GlobalOptions, branch).DecodeTo(source, target);
        }

        #endregion

        private static XmlSerialiser Create()
        {
            return Create(GlobalOptions, null);
        }

        private static XmlSerialiser Create(OutputOptions options)
        {
            return Create(options, null);
        }

        /// <summary>
        /// Every overload ends here; a null options argument falls back to GlobalOptions, so
        /// passing null options behaves the same as passing none.
        /// </summary>
        private static XmlSerialiser Create(OutputOptions options, IXmlBranch branch)
        {
            return new XmlSerialiser(AccessorCache, options ?? GlobalOptions, TypeResolver, branch);
        }
    }
}
