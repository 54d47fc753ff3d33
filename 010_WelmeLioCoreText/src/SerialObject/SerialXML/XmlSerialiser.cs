/*
 * Public entry point for XML serialisation, holding an accessor cache, output options, an optional
 * type resolver and an optional branch hook. Encoding builds a fresh ObjectWriter per call and
 * writes to a TextWriter, or to a StringBuilder for the string overloads. Decoding runs the source
 * through an XMLParser into a new ObjectReader and returns its Result. Every Decode, DecodeFrom
 * and DecodeTo overload funnels into two private methods that also take an existing target object.
 * Overloads without a branch argument use the stored one, while an explicit argument, even null,
 * replaces it for that call.
 */
using System;
using System.IO;
using System.Text;

using WelmeLio.Core.WEB.Markup.XML.Parsing;
using WelmeLio.Core.Text.SerialObject.Accessor;
using WelmeLio.Core.Text.SerialObject.Shared.Interface;
using WelmeLio.Core.Text.SerialObject.Shared.Output;

namespace WelmeLio.Core.Text.SerialObject.SerialXML
{
    public class XmlSerialiser
    {
        private readonly ObjectAccessorCache   _cache;
        private readonly OutputOptions         _options;
        private readonly ITypeResolver         _resolver;
        private readonly Interface.IXmlBranch  _branch;

        public XmlSerialiser() : this(null, null, null, null)
        {
        }

        public XmlSerialiser(ITypeResolver resolver) : this(null, null, resolver, null)
        {
        }

        public XmlSerialiser(Interface.IXmlBranch branch) : this(null, null, null, branch)
        {
        }

        public XmlSerialiser(ObjectAccessorCache cache, OutputOptions options, ITypeResolver resolver) : this(cache, options, resolver, null)
        {
        }

        public XmlSerialiser(ObjectAccessorCache cache, OutputOptions options, ITypeResolver resolver, Interface.IXmlBranch branch)
        {
            // Cache and options are created when omitted; resolver and branch may stay null, and a
            // null branch disables the hook.
            _cache    = cache    ?? new ObjectAccessorCache();
            _options  = options  ?? new OutputOptions();
            _resolver = resolver;
            _branch   = branch;
        }

        /// <summary>
        /// Exposes the instance passed in or created by the constructor; the same cache is handed
        /// to every writer and reader this serialiser builds.
        /// </summary>
        public ObjectAccessorCache Cache
        {
            get { return _cache; }
        }

        public OutputOptions Options
        {
            get { return _options; }
        }

        public ITypeResolver TypeResolver
        {
            get { return _resolver; }
        }

        public Interface.IXmlBranch Branch
        {
            get { return _branch; }
        }

        public string Encode(object value)
        {
            return Encode(value, _branch);
        }
        
        public string Encode(object value, Interface.IXmlBranch branch)
        {
            // Output goes into the builder through a StringWriter, and the builder is read only
            // after the writer is disposed.
            StringBuilder builder = new StringBuilder();
            
            using (StringWriter writer = new StringWriter(builder))
            {
                EncodeTo(value, writer, branch);
            }
            
            return builder.ToString();
        }

        public void EncodeTo(object value, TextWriter writer)
        {
            EncodeTo(value, writer, _branch);
        }
        
        public void EncodeTo(object value, TextWriter writer, Interface.IXmlBranch branch)
        {
            // A new ObjectWriter per call keeps reference ids and formatter state separate between
            // calls, while the accessor cache is shared.
            Writer.ObjectWriter objectWriter = new Writer.ObjectWriter(_cache, _options, branch);
            objectWriter.Write(value, writer);
        }

        public object Decode(string source)
        {
            return Decode(source, null, null, _branch);
        }

        public object Decode(string source, Type type)
        {
            return Decode(source, type, null, _branch);
        }

        public object Decode(string source, Interface.IXmlBranch branch)
        {
            return Decode(source, null, null, branch);
        }
        
        public object Decode(string source, Type type, Interface.IXmlBranch branch)
        {
            return Decode(source, type, null, branch);
        }

        public T Decode<T>(string source)
        {
            return this.Decode<T>(source, _branch);
        }
        
        public T Decode<T>(string source, Interface.IXmlBranch branch)
        {
            // A null result returns default(T), so a value-type T gets its default instead of
            // failing to unbox; a result of another type throws on the cast.
            object v = Decode(source, typeof(T), null, branch);
            
            if (v == null)
            {
                return default(T);
            }
            
            return (T)v;
        }

        public object DecodeFrom(TextReader reader)
        {
            return DecodeFrom(reader, null, null, _branch);
        }

        public object DecodeFrom(TextReader reader, Type type)
        {
            return DecodeFrom(reader, type, null, _branch);
        }

        public object DecodeFrom(TextReader reader, Interface.IXmlBranch branch)
        {
            return DecodeFrom(reader, null, null, branch);
        }
        
        public object DecodeFrom(TextReader reader, Type type, Interface.IXmlBranch branch)
        {
            return DecodeFrom(reader, type, null, branch);
        }

        public T DecodeFrom<T>(TextReader reader)
        {
            return this.DecodeFrom<T>(reader, _branch);
        }
        
        public T DecodeFrom<T>(TextReader reader, Interface.IXmlBranch branch)
        {
            object v = DecodeFrom(reader, typeof(T), null, branch);
            
            if (v == null)
            {
                return default(T);
            }
            
            return (T)v;
        }
        
        public object DecodeTo(string source, object target)
        {
            return DecodeTo(source, target, _branch);
        }

        public object DecodeTo(string source, object target, Interface.IXmlBranch branch)
        {
            // A null target gives no type hint and no object to fill.
            Type type = target != null ? target.GetType() : null;
            
            // When decoding yields null the caller's target is returned, so a non-null target
            // never produces a null result.
            return Decode(source, type, target, branch) ?? target;
        }

        private object Decode(string source, Type type, object existing, Interface.IXmlBranch branch)
        {
            // A null source returns the existing object unchanged, which is null for the plain
            // Decode overloads.
            if (source == null)
            {
                return existing;
            }
            
            using (StringReader reader = new StringReader(source))
            {
                return DecodeFrom(reader, type, existing, branch);
            }
        }
        
        private object DecodeFrom(TextReader reader, Type type, object existing, Interface.IXmlBranch branch)
        {
            // A null reader is treated the same way as a null source.
            if (reader == null)
            {
                return existing;
            }
            
            // ObjectReader receives the target type and existing object and handles the parser's
            // events; its Result is read after ProcessSource returns.
            Reader.ObjectReader objectReader = new Reader.ObjectReader(_cache, _resolver, type, existing, branch);
            XMLParser parser = new XMLParser();
            parser.ProcessSource(reader, objectReader);
            return objectReader.Result;
        }
    }
}
