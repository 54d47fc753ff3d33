/*
 * Converts objects to JSON text and builds objects back from JSON by pulling nodes one at a time
 * from an Iterator<InputState>. The Encode overloads collect text in a StringBuilder and go
 * through EncodeTo, which picks a writer in CreateWriter and starts a recursive walk: OutputValue
 * passes work to OutputObject, OutputContainer and OutputDictionaryEntry. The Decode overloads
 * open an iterator and call ReadValue, which passes work to ReadObject, ReadCollection and
 * ReadDictionaryEntry; each of these reads up to its own closing node, so the caller carries on
 * from the node after it. Every call shares the lazily created accessor cache, global options and
 * custom-type collection, and the "$type" and "$ref" directives depend on the settable type
 * resolver and on the per-call input or output state. Dictionaries are written, and read back, as
 * arrays of objects with "Key" and "Value" members.
 */
using System.IO;
using System.Text;
using WelmeLio.Core.Text.SerialObject.Accessor;
using WelmeLio.Core.Text.SerialObject.Accessor.Common;
using WelmeLio.Core.Text.SerialObject.Accessor.Interface;
using WelmeLio.Core.Text.SerialObject.Accessor.MemberAcessors;
using WelmeLio.Core.Text.SerialObject.SerialJSON.Common;
using WelmeLio.Core.Text.SerialObject.SerialJSON.Helper;
using WelmeLio.Core.Text.SerialObject.SerialJSON.Input;
using WelmeLio.Core.Text.SerialObject.SerialJSON.Interface;
using WelmeLio.Core.Text.SerialObject.SerialJSON.Output;
using WelmeLio.Core.Text.SerialObject.Shared.Helper;
using WelmeLio.Core.Text.SerialObject.Shared.Interface;
using WelmeLio.Core.Text.SerialObject.Shared.Output;
using ValueCode = WelmeLio.Core.Text.Serialisation.Accessor.ValueCode;

namespace WelmeLio.Core.Text.SerialObject.SerialJSON
{
    /// <summary>
    /// Encode object to JSON or decode JSON into a new/given type of object
    /// </summary>
    public static class JSON
    {
        /// <summary>
        /// Created on the first read of AccessorCache; every encode and decode path gets its
        /// reflection data through that property rather than through this field.
        /// </summary>
        private static ObjectAccessorCache _accessorCache = null;

        /// <summary>
        /// Created on first read of GlobalOptions; CreateWriter and FormatTo fall back to it
        /// whenever the options they are given are null.
        /// </summary>
        private static OutputOptions _optionsGlobal = null;

        /// <summary>
        /// Created on first read of CustomTypes; it is asked before the built-in handling, both
        /// when a value node with a known target type is parsed and before any value is written.
        /// </summary>
        private static CustomTypeCollection _customTypes = null;

        /// <summary>
        /// May stay null; it is only handed to TypeLookup.Resolve when ReadObject meets a "$type"
        /// directive, and it is read and set without the lock the other properties use.
        /// </summary>
        private static ITypeResolver _typeResolver = null;

        /// <summary>
        /// Cache of all reflective information
        /// </summary>
        public static ObjectAccessorCache AccessorCache
        {
            get
            {
                // The three lazy getters lock the same object, so threads that reach a getter at
                // the same moment end up with one shared instance instead of each building its
                // own.
                lock (typeof(JSON))
                {
                    if (_accessorCache == null)
                    {
                        _accessorCache = new ObjectAccessorCache();
                    }

                    return _accessorCache;
                }
            }
        }

        /// <summary>
        /// Default global options
        /// </summary>
        public static OutputOptions GlobalOptions
        {
            get
            {
                lock (typeof(JSON))
                {
                    if (_optionsGlobal == null)
                    {
                        _optionsGlobal = new OutputOptions();
                    }

                    return _optionsGlobal;
                }
            }
        }

        /// <summary>
        /// Types that require special handling
        /// </summary>
        public static CustomTypeCollection CustomTypes
        {
            get
            {
                lock (typeof(JSON))
                {
                    if (_customTypes == null)
                    {
                        _customTypes = new CustomTypeCollection();
                    }

                    return _customTypes;
                }
            }
        }

        /// <summary>
        /// Resolver for custom Type Code
        /// </summary>
        public static ITypeResolver TypeResolver
        {
            get { return _typeResolver; }
            set { _typeResolver = value; }
        }

        /// <summary>
        /// Generate JSON from current object
        /// </summary>
        public static string Encode<T>(T tFrom)
        {
            // Encode<T> and Encode(object) behave the same way, because EncodeTo passes a null
            // TypeMeta and OutputValue then reads the runtime type, whatever T is.
            StringBuilder stringBuilder = new StringBuilder();

            // Disposing the StringWriter does not clear the StringBuilder, so the text is read
            // from the builder after the using block.
            using (StringWriter stringWriter = new StringWriter(stringBuilder))
            {
                EncodeTo<T>(tFrom, stringWriter, GlobalOptions);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Generate JSON from current object
        /// </summary>
        public static string Encode(object objFrom)
        {
            StringBuilder stringBuilder = new StringBuilder();

            using (StringWriter stringWriter = new StringWriter(stringBuilder))
            {
                EncodeTo(objFrom, stringWriter, GlobalOptions);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Generate JSON from current object
        /// </summary>
        public static string Encode<T>(T tFrom, OutputOptions options)
        {
            StringBuilder stringBuilder = new StringBuilder();

            using (StringWriter stringWriter = new StringWriter(stringBuilder))
            {
                // A null options argument is replaced by GlobalOptions inside CreateWriter.
                EncodeTo(tFrom, stringWriter, options);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Generate JSON from current object
        /// </summary>
        public static string Encode(object objFrom, OutputOptions options)
        {
            StringBuilder stringBuilder = new StringBuilder();

            using (StringWriter stringWriter = new StringWriter(stringBuilder))
            {
                EncodeTo(objFrom, stringWriter, options);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Generate JSON from current object
        /// </summary>
        public static void EncodeTo<T>(T tFrom, TextWriter textWriter)
        {
            // A null TypeMeta makes OutputValue take the runtime type and set bAddType, so the
            // root object can carry a type marker when UseExtensions is on.
            OutputValue(tFrom, null, CreateWriter(textWriter, GlobalOptions));
        }

        /// <summary>
        /// Generate JSON from current object
        /// </summary>
        public static void EncodeTo<T>(T tFrom, TextWriter textWriter, OutputOptions options)
        {
            OutputValue(tFrom, null, CreateWriter(textWriter, options));
        }

        /// <summary>
        /// Generate JSON from current object
        /// </summary>
        public static void EncodeTo(object objFrom, TextWriter textWriter, OutputOptions options)
        {
            OutputValue(objFrom, null, CreateWriter(textWriter, options));
        }

        /// <summary>
        /// Deserialize JSONObject to a new object
        /// </summary>
        public static object DecodeTo(string strSource, object objTarget)
        {
            // Fills an existing object. The target comes back unchanged when it is null or when
            // the JSON does not start with an object, for example an array or a single scalar.
            object objReturn = objTarget;

            using (StringReader stringReader = new StringReader(strSource))
            {
                using (Iterator<InputState> iter = new Iterator<InputState>(stringReader, new InputState()))
                {
                    // Short-circuit evaluation means a null target reads nothing from the source.
                    if (objReturn != null && iter.Read() == true && iter.Node.Type == NodeType.EnterObject)
                    {
                        IObjectAccessor objectAccessor = AccessorCache.GetAccessorFromObject(objReturn);
                        IValueAccessor valueAccessor = null;
                        // Registers the target in the input state, where the FindObject calls
                        // behind "$ref" directives inside nested objects can find it.
                        iter.State.AddObject(objReturn, iter);

                        // Nested objects and arrays are read entirely by ReadValue, so only the
                        // ExitObject of this top-level object ends the loop.
                        while (iter.Read() == true && iter.Node.Type != NodeType.ExitObject)
                        {
                            if (iter.Node.Type == NodeType.Name)
                            {
                                // If GetAccessor finds no member for the name, the following value
                                // is still read, so its nodes are used up, but it is not assigned.
                                valueAccessor = objectAccessor.GetAccessor(iter.Node.Value);
                            }
                            else if (iter.Node.Type == NodeType.Value || iter.Node.Type == NodeType.EnterObject || iter.Node.Type == NodeType.EnterArray)
                            {
                                object valueItem = ReadValue(iter, objReturn, valueAccessor);

                                if (valueItem != null && valueAccessor != null)
                                {
                                    // SetValue may return a replacement for the target; a null
                                    // return keeps the current target.
                                    objReturn = valueAccessor.SetValue(objReturn, valueItem) ?? objReturn;
                                }

                                // Cleared so a value with no name before it is not assigned to the
                                // previous member.
                                valueAccessor = null;
                            }
                        }
                    }
                }
            }

            return objReturn;
        }

        /// <summary>
        /// Deserialize JSONObject to a new object
        /// </summary>
        public static object Decode(string strSource)
        {
            // Untyped decode: scalars are parsed from the lexer's type hint, arrays fall back to
            // an ArrayList, and an object stays null unless a "$type" directive before its first
            // name resolves to a type.
            object objReturn = null;

            using (StringReader stringReader = new StringReader(strSource))
            {
                using (Iterator<InputState> iter = new Iterator<InputState>(stringReader, new InputState()))
                {
                    // ReadValue moves the iterator to the first node itself when nothing has been
                    // read yet.
                    objReturn = ReadValue(iter, null, null);
                }
            }

            return objReturn;
        }

        /// <summary>
        /// Deserialize JSONObject to a new object
        /// </summary>
        public static object Decode(string strSource, System.Type typeSource)
        {
            object objReturn = null;

            using (StringReader stringReader = new StringReader(strSource))
            {
                using (Iterator<InputState> iter = new Iterator<InputState>(stringReader, new InputState()))
                {
                    // The null accessor carries typeSource as its ReturnType, so ReadObject,
                    // ReadCollection and value parsing know which type to build at the root.
                    NullAccessor nullAccessor = AccessorCache.CreateNullAccessor(typeSource);

                    objReturn = ReadValue(iter, null, nullAccessor);
                }
            }

            return objReturn;
        }

        /// <summary>
        /// Deserialize JSONObject to a new object
        /// </summary>
        public static T Decode<T>(string strSource)
        {
            T tReturn = default(T);

            using (StringReader stringReader = new StringReader(strSource))
            {
                using (Iterator<InputState> iter = new Iterator<InputState>(stringReader, new InputState()))
                {
                    NullAccessor nullAccessor = AccessorCache.CreateNullAccessor(typeof(T));

                    // The cast throws if the decoded result is not a T.
                    tReturn = (T)ReadValue(iter, null, nullAccessor);
                }
            }

            return tReturn;
        }

        /// <summary>
        /// Deserialize JSONObject to a new object
        /// </summary>
        public static object DecodeFrom(TextReader textReader)
        {
            object objReturn = null;

            // Reads a single JSON value from the reader; any text after that value is left unread.
            using (Iterator<InputState> iter = new Iterator<InputState>(textReader, new InputState()))
            {
                objReturn = ReadValue(iter, null, null);
            }

            return objReturn;
        }

        /// <summary>
        /// Deserialize JSONObject to a new object
        /// </summary>
        public static object DecodeFrom(TextReader textReader, System.Type typeSource)
        {
            object objReturn = null;

            using (Iterator<InputState> iter = new Iterator<InputState>(textReader, new InputState()))
            {
                NullAccessor nullAccessor = AccessorCache.CreateNullAccessor(typeSource);

                objReturn = ReadValue(iter, null, nullAccessor);
            }

            return objReturn;
        }

        /// <summary>
        /// Deserialize JSONObject to a new object
        /// </summary>
        public static T DecodeFrom<T>(TextReader textReader)
        {
            T tReturn = default(T);

            using (Iterator<InputState> iter = new Iterator<InputState>(textReader, new InputState()))
            {
                NullAccessor nullAccessor = AccessorCache.CreateNullAccessor(typeof(T));

                tReturn = (T)ReadValue(iter, null, nullAccessor);
            }

            return tReturn;
        }

        /// <summary>
        /// Format Encoded JSON
        /// </summary>
        public static string Format(string strJSON, OutputOptions outputOptions = null)
        {
            // Null options mean FormatTo uses GlobalOptions.
            StringBuilder stringBuilder = new StringBuilder();

            using (StringWriter stringWriter = new StringWriter(stringBuilder))
            {
                FormatTo(strJSON, stringWriter, outputOptions);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Format Encoded JSON into the given writer
        /// </summary>
        public static void FormatTo(string strJSON, TextWriter textWriter, OutputOptions outputOptions = null)
        {
            using (StringReader stringReader = new StringReader(strJSON))
            {
                // No InputState is given because no objects are built or registered; the nodes are
                // only echoed.
                using (Iterator<InputState> iter = new Iterator<InputState>(stringReader))
                {
                    // This path always uses the formatted writer, whatever FormatOutput says,
                    // because laying out the text is the whole purpose of Format.
                    WriterFormated<OutputState> writer = new WriterFormated<OutputState>(textWriter, outputOptions ?? GlobalOptions);

                    // Works as a node-by-node stream with no type information, so whatever node
                    // sequence the iterator produces is written back in the same order.
                    while (iter.Read() == true)
                    {
                        switch (iter.Node.Type)
                        {
                            case NodeType.EnterObject:
                                writer.EnterObject();
                                break;

                            case NodeType.ExitObject:
                                writer.ExitObject();
                                break;

                            case NodeType.EnterArray:
                                writer.EnterCollection();
                                break;

                            case NodeType.ExitArray:
                                writer.ExitCollection();
                                break;

                            // Directives are written back as ordinary names, so "$type" and "$ref"
                            // keys survive formatting with their original spelling, since nothing
                            // lower-cases them here.
                            case NodeType.Directive:
                            case NodeType.Name:
                                writer.WriteName(iter.Node.Value);
                                break;

                            case NodeType.Value:
                                // The flag passes on whether the lexer marked the value as a
                                // string, so the writer can keep string values apart from other
                                // literals.
                                writer.WriteText(iter.Node.Value, iter.Node.TypeHint == TypeHint.String);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Expects the iterator to sit on the node to read. Objects and arrays are read through
        /// their closing node; a value node is used as it stands; any other node type, such as a
        /// name or an exit node, gives null.
        /// </summary>
        private static object ReadValue(Iterator<InputState> iterRead, object objParent, IValueAccessor valueParent)
        {
            object returnObject = null;

            // Only the first read of a decode finds the iterator on None.
            if (iterRead.Node.Type == NodeType.None)
            {
                iterRead.Read();
            }

            switch (iterRead.Node.Type)
            {
                case NodeType.EnterObject:
                    returnObject = ReadObject(iterRead, objParent, valueParent);
                    break;

                case NodeType.EnterArray:
                    returnObject = ReadCollection(iterRead, objParent, valueParent);
                    break;

                // With a known target, custom readers come first and the target's TypeMeta guides
                // parsing; with no target, the lexer's type hint decides, so "5" and 5 can parse
                // to different types.
                case NodeType.Value:
                    // if we have a parent
                    if (valueParent != null)
                    {
                        // see if we have a custom type
                        if (!CustomTypes.Read(valueParent.ReturnType.Type, iterRead, out returnObject))
                        {
                            // try a normal parsing of the incoming object
                            returnObject = ParserHelper.Parse(valueParent.ReturnType, iterRead.Node.Value);
                        }
                    }
                    else
                    {
                        // make the string value into the given simple type
                        returnObject = WelmeLio.Core.Text.SerialObject.SerialJSON.Helper.ParserHelper.Parse(iterRead.Node.TypeHint, iterRead.Node.Value);
                    }

                    break;
            }

            return returnObject;
        }

        /// <summary>
        /// Fills the object that the parent accessor already holds when there is one. Otherwise the
        /// instance is created lazily at the first member name from typeNext, which a "$type"
        /// directive may have changed beforehand. A "$ref" directive swaps in an object that was
        /// registered earlier.
        /// </summary>
        private static object ReadObject(Iterator<InputState> iterRead, object objParent, IValueAccessor valueParent)
        {
            object objReturn = null;
            System.Type typeNext = null;
            IObjectAccessor objectAccessor = null;
            // Holds a lower-cased directive name until its value node arrives.
            string strDirective = string.Empty;
            object valueItem = null;
            IValueAccessor valueAccessor = null;

            if (valueParent != null)
            {
                typeNext = valueParent.ReturnType.Type;
                objReturn = valueParent.GetValue(objParent);
                // Registered before its members are read, so the same state holds it during the
                // rest of the decode.
                iterRead.State.AddObject(objReturn, iterRead);

                objectAccessor = AccessorCache.GetAccessorFromObject(objReturn);
            }

            while (iterRead.Read() == true)
            {
                switch (iterRead.Node.Type)
                {
                    case NodeType.Value:
                        // if we have a directive 
                        if (string.IsNullOrEmpty(strDirective) == false)
                        {
                            switch (strDirective)
                            {
                                case "$type":
                                    // if we don't have an object accessor already we have to get it all done over again
                                    if (objectAccessor == null)
                                    {
                                        // Only has an effect while no instance exists yet, so
                                        // "$type" must come before the first member name; a null
                                        // result keeps the declared type.
                                        System.Type typeResolve = WelmeLio.Core.Text.SerialObject.Shared.Helper.TypeLookup.Resolve(AccessorCache, iterRead.Node.Value, typeNext, TypeResolver);

                                        if (typeResolve != null)
                                        {
                                            typeNext = typeResolve;
                                        }
                                    }

                                    break;

                                case "$ref":
                                    // For example {"$ref":"2"} replaces objReturn with
                                    // FindObject(2); a value that is not an integer is ignored.
                                    if (int.TryParse(iterRead.Node.Value, out var nRef))
                                    {
                                        objReturn = iterRead.State.FindObject(nRef);
                                    }

                                    break;
                            }

                            // Cleared so the next value node is handled as a member value again.
                            strDirective = string.Empty;
                        }
                        else
                        {
                            // ReadValue is given this object as the parent so a member accessor
                            // can read the current value from it.
                            valueItem = ReadValue(iterRead, objReturn, valueAccessor);
                        }

                        break;

                    case NodeType.EnterObject:
                    case NodeType.EnterArray:
                        // Nested containers are read recursively with this object as parent, so an
                        // instance the member already holds can be filled instead of replaced.
                        valueItem = ReadValue(iterRead, objReturn, valueAccessor);
                        break;

                    case NodeType.ExitObject:
                        // This is the normal way out; it returns null if no name ever caused an
                        // instance to be created.
                        return objReturn;

                    case NodeType.Directive:
                        // Lower-cased, so "$Type" and "$REF" match the cases below.
                        strDirective = iterRead.Node.Value.ToLower();
                        break;

                    case NodeType.Name:
                        // create object if needed
                        if (objectAccessor == null && typeNext != null)
                        {
                            objectAccessor = AccessorCache.GetAccessor(typeNext);
                            objReturn = objectAccessor.CreateInstance();
                            iterRead.State.AddObject(objReturn, iterRead);
                        }

                        // fetch the value accessor
                        if (objectAccessor != null)
                        {
                            valueAccessor = objectAccessor.GetAccessor(iterRead.Node.Value);
                        }

                        break;
                }

                // if we have a value to set then we are good to go
                if (valueItem != null)
                {
                    if (valueAccessor != null)
                    {
                        objReturn = valueAccessor.SetValue(objReturn, valueItem) ?? objReturn;
                    }

                    // new starting point
                    valueAccessor = null;
                    valueItem = null;
                }
            }

            // Only reached when the input ends before the object's ExitObject.
            return objReturn;
        }

        /// <summary>
        /// Reuses a container that the parent member already holds. Otherwise it creates one of the
        /// container type derived from the declared type, or an ArrayList when none is known. It
        /// reads items until ExitArray, and dictionary containers get null accessors for both their
        /// key type and their item type.
        /// </summary>
        private static object ReadCollection(Iterator<InputState> iterRead, object objParent, IValueAccessor valueParent)
        {
            object objReturn = null;
            IContainerAccessor containerAccessor;
            IContainerAccessorDictionary containerAccessorDictionary;
            NullAccessor keyNullAccessor = null;

            if (valueParent != null)
            {
                objReturn = valueParent.GetValue(objParent);
            }

            if (objReturn != null)
            {
                containerAccessor = AccessorCache.GetContainerAccessorFromObject(objReturn);
            }
            else
            {
                System.Type containerType = null;
                if (valueParent != null)
                {
                    containerType = AcessorHelper.GetContainerType(valueParent.ReturnType);
                }

                if (containerType == null)
                {
                    // The fallback covers untyped decodes and declared types with no known
                    // container type.
                    containerType = typeof(System.Collections.ArrayList);
                }

                containerAccessor = AccessorCache.GetContainerAccessor(containerType);
                objReturn = containerAccessor.CreateInstance();
            }

            // Gives each item its target type so ReadValue can parse items into the element type.
            NullAccessor valueNullAccessor = AccessorCache.CreateNullAccessor(containerAccessor.ItemType);

            containerAccessorDictionary = containerAccessor as IContainerAccessorDictionary;
            if (containerAccessorDictionary != null)
            {
                keyNullAccessor = AccessorCache.CreateNullAccessor(containerAccessorDictionary.KeyType);
            }

            while (iterRead.Read() == true)
            {
                switch (iterRead.Node.Type)
                {
                    // In a dictionary container each object is one {"Key":...,"Value":...} entry,
                    // in the same shape OutputDictionaryEntry writes.
                    case NodeType.EnterObject:
                        if (containerAccessorDictionary != null)
                        {
                            System.Collections.DictionaryEntry dicEntry = ReadDictionaryEntry(iterRead, objReturn, keyNullAccessor, valueNullAccessor);
                            containerAccessorDictionary.Add(objReturn, dicEntry.Key, dicEntry.Value);
                        }
                        else
                        {
                            object objAdd = ReadValue(iterRead, objReturn, valueNullAccessor);
                            containerAccessor.Add(objReturn, objAdd);
                        }

                        break;

                    case NodeType.EnterArray:
                    case NodeType.Value:
                        object objCollectionItem = ReadValue(iterRead, objReturn, valueNullAccessor);
                        containerAccessor.Add(objReturn, objCollectionItem);
                        break;

                    case NodeType.ExitArray:
                        {
                            // make a new array if necessary
                            if (objReturn is System.Collections.ArrayList arrayList && (valueParent == null || !typeof(System.Collections.ArrayList).IsAssignableFrom(valueParent.ReturnType.Type)))
                            {
                                objReturn = arrayList.ToArray(containerAccessor.ItemType.Type);
                            }
                            return objReturn;
                        }
                }
            }

            // Only reached when the input ends early; in that case no conversion to an array
            // happens.
            return objReturn;
        }

        /// <summary>
        /// Reads a single {"Key":...,"Value":...} object; the names are matched case-sensitively,
        /// and a missing part stays null.
        /// </summary>
        private static System.Collections.DictionaryEntry ReadDictionaryEntry(Iterator<InputState> iterRead, object objParent, NullAccessor nullAccKey, NullAccessor nullAccValue)
        {
            System.Collections.DictionaryEntry returnEntry = new System.Collections.DictionaryEntry();
            string strDirective = string.Empty;

            while (iterRead.Read() == true)
            {
                switch (iterRead.Node.Type)
                {
                    case NodeType.Name:
                        strDirective = iterRead.Node.Value;
                        break;

                    case NodeType.EnterObject:
                    case NodeType.EnterArray:
                    case NodeType.Value:
                        switch (strDirective)
                        {
                            case "Key":
                                returnEntry.Key = ReadValue(iterRead, objParent, nullAccKey);
                                break;

                            case "Value":
                                returnEntry.Value = ReadValue(iterRead, objParent, nullAccValue);
                                break;
                        }

                        // Reset after each value so a later value is only used when its own name
                        // comes before it.
                        strDirective = string.Empty;
                        break;

                    case NodeType.ExitObject:
                        return returnEntry;
                }
            }

            return returnEntry;
        }

        /// <summary>
        /// FormatOutput chooses between the formatted writer and the compact one; each call gets a
        /// fresh OutputState, so circular tracking and reference indexes start over for every
        /// encode.
        /// </summary>
        private static IJSONWriter<OutputState> CreateWriter(TextWriter textWriter, OutputOptions options)
        {
            OutputOptions effectiveOptions = options ?? GlobalOptions;

            if (effectiveOptions.FormatOutput == true)
            {
                return new WelmeLio.Core.Text.SerialObject.SerialJSON.Output.WriterFormated<OutputState>(textWriter, effectiveOptions, new OutputState());
            }

            return new WelmeLio.Core.Text.SerialObject.SerialJSON.Output.Writer<OutputState>(textWriter, effectiveOptions, new OutputState());
        }

        /// <summary>
        /// When the TypeMeta is null, Unknown or Custom, the runtime type is used and the value
        /// becomes a candidate for a type marker. After that the order is custom writers, then
        /// scalars, then iterables, then creatable objects; a type with none of these flags
        /// produces no output.
        /// </summary>
        private static void OutputValue(object objFrom, TypeMeta typeMeta, IJSONWriter<OutputState> writerDest)
        {
            bool bAddType = false;  // treat all values as non-candidates for having bases inserted at first

            if (typeMeta == null || typeMeta.ValueType == ValueCode.Unknown || typeMeta.ValueType == ValueCode.Custom)
            {
                if (objFrom == null)
                {
                    writerDest.WriteValue(null, null);
                    return;
                }
                else
                {
                    // Looked up by runtime type, so a Derived stored where Base is declared is
                    // described as Derived.
                    typeMeta = AccessorCache.MetaCache[objFrom.GetType()];
                    bAddType = true;
                }
            }

            // A custom writer that reports true replaces all the built-in handling for that type.
            if (CustomTypes.Write(typeMeta.Return, writerDest, objFrom) == true)
            {
                return;
            }

            if (typeMeta.IsAssignable == true)
            {
                writerDest.WriteValue(typeMeta, objFrom);
            }
            else if (typeMeta.CanIterate == true)
            {
                OutputContainer(objFrom, typeMeta, writerDest);
            }
            else if (typeMeta.IsCreateable == true)
            {
                OutputObject(objFrom, typeMeta, writerDest, bAddType);
            }
        }

        /// <summary>
        /// Writes one object, possibly with a type marker; an object already seen in this write
        /// becomes a "$ref" instead of being written again.
        /// </summary>
        private static void OutputObject(object objFrom, TypeMeta typeMeta, IJSONWriter<OutputState> writerDest, bool bAddType)
        {
            if (objFrom == null)
            {
                writerDest.WriteValue(typeMeta, null);
            }
            else
            {
                IObjectAccessor objectAccessor = AccessorCache.GetAccessorFromObject(objFrom);
                System.Type typeFrom = objFrom.GetType();
                int nCircularIndex;

                // Reports whether objFrom was already seen in this write's state and, if so,
                // returns its index in nCircularIndex.
                bool bCircular = writerDest.State.CheckCircular(objFrom, writerDest, out nCircularIndex);

                if (bAddType == false && !bCircular)
                {
                    // A declared member type of Base holding a Derived instance gets a marker,
                    // because Derived differs from IntendedBase.
                    bAddType = typeFrom != typeMeta.IntendedBase;
                }

                if (typeMeta.IsAnonymous == true)
                {
                    // Anonymous types never get a type marker.
                    bAddType = false;
                }

                // The marker is only written when UseExtensions is also on.
                writerDest.EnterObject(typeFrom, bAddType == true && writerDest.WriteOptions.UseExtensions);

                // A repeated object is written as {"$ref":index} with extensions on, and as an
                // empty object with them off.
                if (bCircular == true)
                {
                    if (writerDest.WriteOptions.UseExtensions == true)
                    {
                        writerDest.WriteName("$ref");
                        OutputValue(nCircularIndex, null, writerDest);
                    }
                }
                else
                {
                    foreach (IValueAccessor item in objectAccessor)
                    {
                        object objValue = item.GetValue(objFrom);

                        // Null members are skipped unless SerializeNullValues is set; on decode, a
                        // skipped member leaves the target's member unchanged.
                        if (objValue != null || writerDest.WriteOptions.SerializeNullValues == true)
                        {
                            writerDest.WriteName(item.Name);
                            // Passing the declared ReturnType means nested type markers only
                            // appear when a runtime type differs from its declared type.
                            OutputValue(objValue, item.ReturnType, writerDest);
                        }
                    }
                }

                writerDest.ExitObject();
            }
        }

        /// <summary>
        /// Always writes brackets, so a null container becomes []. A dictionary becomes an array of
        /// Key/Value objects, which ReadDictionaryEntry reads back.
        /// </summary>
        private static void OutputContainer(object objFrom, TypeMeta typeMeta, IJSONWriter<OutputState> writerDest)
        {
            writerDest.EnterCollection();

            if (objFrom != null)
            {
                IContainerAccessor containerAccessor = AccessorCache.GetContainerAccessor(typeMeta);
                if (containerAccessor is IContainerAccessorDictionary containerAccessorDictionary)
                {
                    foreach (object objItem in containerAccessorDictionary.FetchItems(objFrom))
                    {
                        OutputDictionaryEntry((System.Collections.DictionaryEntry)objItem, containerAccessorDictionary, writerDest);
                    }
                }
                else
                {
                    foreach (object objItem in containerAccessor.FetchItems(objFrom))
                    {
                        OutputValue(objItem, containerAccessor.ItemType, writerDest);
                    }
                }
            }

            writerDest.ExitCollection();
        }

        private static void OutputDictionaryEntry(System.Collections.DictionaryEntry objItemFrom, IContainerAccessorDictionary dictionaryAccessor, IJSONWriter<OutputState> writerDest)
        {
            // ReadDictionaryEntry matches these exact names case-sensitively, so they have to stay
            // "Key" and "Value".
            writerDest.EnterObject();
            writerDest.WriteName("Key");
            OutputValue(objItemFrom.Key, dictionaryAccessor.KeyType, writerDest);
            writerDest.WriteName("Value");
            OutputValue(objItemFrom.Value, dictionaryAccessor.ItemType, writerDest);
            writerDest.ExitObject();
        }
    }
}
