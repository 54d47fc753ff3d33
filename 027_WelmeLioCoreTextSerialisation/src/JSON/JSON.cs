namespace WelmeLio.Core.Text.Serialisation.JSON
{
  using WelmeLio.Core.Text.Serialisation.Accessor;
  using WelmeLio.Core.Text.Serialisation.Accessor.Common;
  using WelmeLio.Core.Text.Serialisation.Accessor.Interface;
  using WelmeLio.Core.Text.Serialisation.Accessor.MemberAcessors;
  using WelmeLio.Core.Text.Serialisation.JSON.Common;
  using WelmeLio.Core.Text.Serialisation.JSON.Helper;
  using WelmeLio.Core.Text.Serialisation.JSON.Input;
  using WelmeLio.Core.Text.Serialisation.JSON.Interface;
  using WelmeLio.Core.Text.Serialisation.JSON.Output;
  using System;
  using System.Collections;
  using System.IO;
  using System.Text;
  using Node = WelmeLio.Core.Text.Serialisation.JSON.Input.Node;

  /// <summary>
  /// serialiser/deserialiser for exchanging data with other systems
  /// loosely based on .NET equivalents
  /// </summary>
  public static class JSON
  {
    #region Construction and Properties Methods

    /// <summary>
    /// Created on first use under a lock on the JSON type; every encode and decode call shares this
    /// one cache instance.
    /// </summary>
    public static ObjectAccessorCache AccessorCache
    {
      get
      {
        // The lock guards only the lazy creation, so two first callers cannot each build a cache;
        // later use of the returned cache is not covered by it.
        lock (typeof(JSON))
        {
          return (_accessorCache ?? (_accessorCache = new ObjectAccessorCache()));
        }
      }
    }
    
    /// <summary>
    /// The same instance is returned every time, so changing a property on it changes every later
    /// call that relies on the global options, including Format called with no options.
    /// </summary>
    public static OutputOptions GlobalOptions
    {
      get
      {
        lock (typeof(JSON))
        {
          return (_optionsGlobal ?? (_optionsGlobal = new OutputOptions()));
        }
      }
    }

    /// <summary>
    /// returns collection of registered custom types in the serialiser/deserialiser
    /// </summary>
    public static CustomTypeCollection CustomTypes
    {
      // Shared by every encode and decode; a type registered here is checked before the built-in
      // handling in both directions.
      get
      {
        lock (typeof(JSON))
        {
          return _customTypes ?? (_customTypes = new CustomTypeCollection());
        }
      }
    }

    #endregion

    #region Serialiser Methods

    /// <summary>
    /// encodes an object instance/graph into json
    /// using the global json options
    /// take a copy then modify the copy if options need changing
    /// </summary>
    /// <typeparam name="T">type of source data</typeparam>
    /// <param name="tFrom">object to encode as json</param>
    /// <returns>json string</returns>
    public static string Encode<T>(T tFrom)
    {
      // The writer only wraps the builder, so the text can still be read after the writer is
      // disposed.
      StringBuilder sbJSON = new StringBuilder();
      using (StringWriter writer = new StringWriter(sbJSON))
      {
        EncodeTo(tFrom, writer, GlobalOptions);
      }

      return sbJSON.ToString();
    }

    /// <summary>
    /// encodes an object instance/graph into json
    /// using the global json options
    /// take a copy then modify the copy if options need changing
    /// </summary>
    /// <param name="objFrom">object to encode as json</param>
    /// <returns>json string</returns>
    public static string Encode(object objFrom)
    {
      StringBuilder sbJSON = new StringBuilder();
      using (StringWriter writer = new StringWriter(sbJSON))
      {
        EncodeTo(objFrom, writer, GlobalOptions);
      }

      return sbJSON.ToString();
    }

    /// <summary>
    /// encodes an object instance/graph into json
    /// using the supplied json options
    /// </summary>
    /// <typeparam name="T">type of source data</typeparam>
    /// <param name="tFrom">data to covert to JSON format</param>
    /// <param name="options">options for conversion to JSON format</param>
    /// <returns>json string</returns>
    public static string Encode<T>(T tFrom, OutputOptions options)
    {

      StringBuilder sbJSON = new StringBuilder();
      using (StringWriter writer = new StringWriter(sbJSON))
      {
        EncodeTo(tFrom, writer, options);
      }

      return sbJSON.ToString();
    }

    /// <summary>
    /// encodes an object instance/graph into json
    /// using the supplied json options
    /// </summary>
    /// <param name="objFrom">source data to convert</param>
    /// <param name="options">options for conversion to JSON format</param>
    /// <returns>json string</returns>
    public static string Encode(object objFrom, OutputOptions options)
    {
      StringBuilder sbJSON = new StringBuilder();
      using (StringWriter writer = new StringWriter(sbJSON))
      {
        // The explicit type argument selects the generic overload, which builds the same writer as
        // the non-generic one.
        EncodeTo<object>(objFrom, writer, options);
      }

      return sbJSON.ToString();
    }

    /// <summary>
    /// encodes an object instance/graph into json and ouputs it to
    /// the provied text writer
    /// using the global json options
    /// take a copy then modify the copy if options need changing
    /// </summary>
    /// <typeparam name="T">type of source data</typeparam>
    /// <param name="tFrom">data that is to be written to JSON format</param>
    /// <param name="textWriter">source to output data to</param>
    public static void EncodeTo<T>(T tFrom, TextWriter textWriter)
    {
      // A fresh OutputState per call keeps circular reference numbering from carrying over between
      // encodes.
      Writer<OutputState> writer = new Writer<OutputState>(textWriter, GlobalOptions, new OutputState());
      // Passing no type meta makes OutputValue use the runtime type and mark the root object for a
      // type entry, written only where extensions are on.
      OutputValue(tFrom, null, writer);
    }

    /// <summary>
    /// encodes an object instance/graph into json and ouputs it to
    /// the provied text writer
    /// using the supplied json options
    /// </summary>
    /// <typeparam name="T">type of source data</typeparam>
    /// <param name="tFrom">data that is to be written to JSON format</param>
    /// <param name="textWriter">source to output data to</param>
    /// <param name="options">settings that control data that is to be written to JSON format</param>
    public static void EncodeTo<T>(T tFrom, TextWriter textWriter, OutputOptions options)
    {
      Writer<OutputState> writer = new Writer<OutputState>(textWriter, options, new OutputState());
      OutputValue(tFrom, null, writer);
    }

    /// <summary>
    /// encodes an object instance/graph into json and ouputs it to
    /// the provied text writer
    /// using the supplied json options
    /// </summary>
    /// <param name="objFrom">data that is to be written to JSON format</param>
    /// <param name="textWriter">source to output data to</param>
    /// <param name="options">settings that control data that is to be written to JSON format</param>
    public static void EncodeTo(object objFrom, TextWriter textWriter, OutputOptions options)
    {
      Writer<OutputState> writer = new Writer<OutputState>(textWriter, options, new OutputState());
      OutputValue(objFrom, null, writer);
    }

    /// <summary>
    /// encodes an object instance/graph into json
    /// using the supplied json options
    /// </summary>
    /// <typeparam name="T">type of source data</typeparam>
    /// <param name="tFrom">data to covert to JSON format</param>
    /// <param name="options">options for conversion to JSON format</param>
    /// <returns>json string</returns>
    public static string EncodeFormated<T>(T tFrom, OutputOptions options)
    {
      StringBuilder sbJSON = new StringBuilder();
      using (StringWriter writer = new StringWriter(sbJSON))
      {
        EncodeToFormated(tFrom, writer, options);
      }

      return sbJSON.ToString();
    }

    /// <summary>
    /// encodes an object instance/graph into json and ouputs it to
    /// the provied text writer
    /// using the supplied json options
    /// </summary>
    /// <typeparam name="T">type of source data</typeparam>
    /// <param name="tFrom">data that is to be written to JSON format</param>
    /// <param name="textWriter">source to output data to</param>
    /// <param name="options">settings that control data that is to be written to JSON format</param>
    public static void EncodeToFormated<T>(T tFrom, TextWriter textWriter, OutputOptions options)
    {
      // Only the writer differs from EncodeTo.
      WriterFormated<OutputState> writer = new WriterFormated<OutputState>(textWriter, options, new OutputState());
      OutputValue(tFrom, null, writer);
    }

    /// <summary>
    /// encodes an object instance/graph into json and ouputs it to
    /// the provied text writer
    /// using the supplied json options (intentionally passed as a reference)
    /// </summary>
    /// <param name="objFrom">data that is to be written to JSON format</param>
    /// <param name="textWriter">source to output data to</param>
    /// <param name="options">settings that control data that is to be written to JSON format</param>
    public static void EncodeToFormated(object objFrom, TextWriter textWriter, OutputOptions options)
    {
      WriterFormated<OutputState> writer = new WriterFormated<OutputState>(textWriter, options, new OutputState());
      OutputValue(objFrom, null, writer);
    }

    #endregion

    #region Deserialiser Methods

    /// <summary>
    /// deserialises an json into a supplied object instance
    /// </summary>
    /// <param name="strSource">source for json data to decode</param>
    /// <param name="objTarget">target for the source data to be decoded into</param>
    /// <returns>target object input</returns>
    public static object DecodeTo(string strSource, object objTarget)
    {
      // The target is returned unchanged when it is null or when the text does not open with an
      // object, e.g. a top-level array.
      object objResult = objTarget;

      using (StringReader reader = new StringReader(strSource))
      {
        using (Iterator<InputState> iterRead = new Iterator<InputState>(reader, new InputState()))
        {
          // The null check comes first so nothing is read from the text when there is no target.
          if (objResult != null && iterRead.Read() && iterRead.Node.Type == NodeType.EnterObject)
          {
            // Members are read into the supplied instance; a $ref directive can make the returned
            // object a different one.
            objResult = ReadObject(iterRead, null, null, objResult);
          }
        }
      }

      return objResult;
    }

    /// <summary>    
    /// deserialises an json into a suitable object graph representation
    /// </summary>
    /// <param name="strSource">source of json tet to deserialise</param>
    /// <returns>object of output generated from the parsed json text</returns>
    public static object Decode(string strSource)
    {
      object objResult = null;

      using (StringReader reader = new StringReader(strSource))
      {
        using (Iterator<InputState> iterRead = new Iterator<InputState>(reader, new InputState()))
        {
          // With no accessor, scalars are parsed from the text's type hint and arrays are gathered
          // in an ArrayList, then converted to an array. An object without a $type directive has
          // no type to create, so it comes back as null.
          objResult = ReadValue(iterRead, null, null);
        }
      }

      return objResult;
    }

    /// <summary>    
    /// deserialises an json into a supplied type representation
    /// only use if the output is using IL emit
    /// </summary>
    /// <param name="strSource">source of json tet to deserialise</param>
    /// <returns>object of output generated from the parsed json text</returns>
    public static object Decode(string strSource, Type typeSource)
    {
      object objResult = null;

      using (StringReader reader = new StringReader(strSource))
      {
        using (Iterator<InputState> iterRead = new Iterator<InputState>(reader, new InputState()))
        {
          // The null accessor gives the root value a declared type, so objects are created and
          // scalars parsed as typeSource rather than by type hint.
          NullAccessor nullAccessor = AccessorCache.CreateNullAccessor(typeSource);
          objResult = ReadValue(iterRead, null, nullAccessor);
        }
      }

      return objResult;
    }

    /// <summary>    
    /// deserialises an json into a supplied type representation
    /// only use if the output is using IL emit
    /// </summary>
    /// <typeparam name="T">return type is typed rather than object input</typeparam>
    /// <param name="strSource">source of json tet to deserialise</param>
    /// <returns>object of output generated from the parsed json text</returns>
    public static T Decode<T>(string strSource)
    {
      T tResult = default(T);

      using (StringReader reader = new StringReader(strSource))
      {
        using (Iterator<InputState> iterRead = new Iterator<InputState>(reader, new InputState()))
        {          
          NullAccessor nullAccessor = AccessorCache.CreateNullAccessor(typeof(T));
          // The cast throws if the decoded value is not a T. Unboxing a null result into a
          // non-nullable value type T throws too.
          tResult = (T)ReadValue(iterRead, null, nullAccessor);
        }
      }

      return tResult;
    }

    /// <summary>
    /// deserialises an json into a suitable object graph representation
    /// </summary>
    /// <param name="textReader">reader where source json text is to be deserialised from</param>
    /// <returns>object of output generated from the parsed json text</returns>
    public static object DecodeFrom(TextReader textReader)
    {
      object objResult = null;

      using (Iterator<InputState> iterRead = new Iterator<InputState>(textReader, new InputState()))
      {
        objResult = ReadValue(iterRead, null, null);
      }

      return objResult;
    }

    /// <summary>
    /// deserialises an json into a supplied typerepresentation
    /// </summary>
    /// <param name="textReader">reader where source json text is to be deserialised from</param>
    /// <param name="typeSource">type for source data</param>
    /// <returns>object of output generated from the parsed json text</returns>
    public static object DecodeFrom(TextReader textReader, Type typeSource)
    {
      object objResult = null;

      using (Iterator<InputState> iterRead = new Iterator<InputState>(textReader, new InputState()))
      {
        NullAccessor nullAccessor = AccessorCache.CreateNullAccessor(typeSource);
        objResult = ReadValue(iterRead, null, nullAccessor);
      }

      return objResult;
    }

    /// <summary>
    /// deserialises an json into a supplied typerepresentation
    /// </summary>
    /// <typeparam name="T">return type is typed rather than object input</typeparam>
    /// <param name="textReader">reader where source json text is to be deserialised from</param>
    /// <returns>object of output generated from the parsed json text</returns>
    public static T DecodeFrom<T>(TextReader textReader)
    {
      T tResult = default(T);

      using (Iterator<InputState> iterRead = new Iterator<InputState>(textReader, new InputState()))
      {
        NullAccessor nullAccessor = AccessorCache.CreateNullAccessor(typeof(T));
        tResult = (T)ReadValue(iterRead, null, nullAccessor);
      }

      return tResult;
    }

    #endregion

    #region Addendum Methods
        
    /// <summary>
    /// formats a starting JSON text into format with default formatting
    /// using optional OutputOptions passed into the function
    /// </summary>
    /// <param name="strJSON">string representation of json to format</param>
    /// <param name="outputOptions">optional output options to use when formatting the json text</param>
    /// <returns>string representation of the formatted json output</returns>
    public static string Format(string strJSON, OutputOptions outputOptions = null)
    {
      StringBuilder sbJSON = new StringBuilder();

      using (StringWriter writer = new StringWriter(sbJSON))
      {
        FormatTo(strJSON, writer, outputOptions);
      }

      return sbJSON.ToString();
    }

    /// <summary>
    /// formats a starting JSON text into format with default formatting
    /// using optional OutputOptions passed into the function
    /// </summary>
    /// <param name="strJSON">string representation of json to format</param>
    /// <param name="textWriter">text writer not pass formatted json output to</param>
    /// <param name="outputOptions">optional output options to use when formatting the json text</param>
    public static void FormatTo(string strJSON, TextWriter textWriter, OutputOptions outputOptions= null)
    {
      // Only the token stream is read and no objects are built, so custom types, $type and $ref
      // have no effect on the output.
      using (StringReader reader = new StringReader(strJSON))
      {
        using (Iterator<InputState> iterRead = new Iterator<InputState>(reader))
        {
          // A null options argument falls back to the shared global options.
          WriterFormated<OutputState> writer = new WriterFormated<OutputState>(textWriter, outputOptions ?? GlobalOptions);
          while (iterRead.Read())
          {
            switch (iterRead.Node.Type)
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
              case NodeType.Name:
              // Directives are written as ordinary names, so $type and $ref keys keep their place
              // in the formatted text.
              case NodeType.Directive:
                writer.WriteName(iterRead.Node.Value);
                break;
              case NodeType.Value:
                // Only text hinted as a string is quoted; other values are written as they appear.
                writer.WriteText(iterRead.Node.Value, iterRead.Node.TypeHint == TypeHint.String);
                break;
            }
          }
        }
      }
    }

    #endregion

    #region Deserialiser Helper Methods
       
    /// <summary>
    /// reads the current node prior to executing over it
    /// hands reading off to relevant specialised ReadObject, ReadCollection or ParseNode method
    /// method will call it self recursivley
    /// </summary>
    /// <param name="iterRead">source iterator to read from</param>
    /// <param name="objParent">parent object if deserialising a containee</param>
    /// <param name="valueParent">accessor for parent value if deserialising a containee</param>
    /// <returns>value read from text</returns>
    private static object ReadValue(Iterator<InputState> iterRead, object objParent, IValueAccessor valueParent)
    {
      object objResult = null;
      // Top-level calls arrive before the first read. Nested calls are already positioned on the
      // node to handle, so reading here would skip it.
      if (iterRead.Node.Type == NodeType.None)
      {
        iterRead.Read();
      }
      
      // Any node type other than the three below, such as an exit node, yields null.
      switch (iterRead.Node.Type)
      {
        case NodeType.EnterObject:
          objResult = ReadObject(iterRead, objParent, valueParent);
          break;
        case NodeType.EnterArray:
          objResult = ReadCollection(iterRead, objParent, valueParent);
          break;
        case NodeType.Value:
          // With a declared type, a registered custom type wins over the built-in parser; without
          // one, the text's own type hint decides.
          if (valueParent != null)
          {
            if (!CustomTypes.Read(valueParent.ReturnType.Type, iterRead, out objResult))
            {
              objResult = ParserHelper.Parse(valueParent.ReturnType, iterRead.Node.Value);
            }
          }
          else
          {
            objResult = ParserHelper.Parse(iterRead.Node.TypeHint, iterRead.Node.Value);
          }
          break;
      }

      return objResult;
    }

    /// <summary>
    /// reads a json encoded object from an iterator into a .net object
    /// </summary>
    /// <param name="iterRead">iterator to read text from</param>
    /// <param name="objParent">object to be updated - optional</param>
    /// <param name="valueParent">value accessor for the object to be updated - optional</param>
    /// <param name="objTarget">object to read the members into - optional</param>
    /// <returns>decoded object representation</returns>
    private static object ReadObject(Iterator<InputState> iterRead, object objParent, IValueAccessor valueParent, object objTarget = null)
    {
      // The instance comes from, in order, the parent member's current value, the supplied target,
      // or a new instance created once the first member name is seen.
      object objResult = objTarget;
      Type typeResult = null;
      IObjectAccessor objAccessor = null;

      string strMember = string.Empty;
      object objValue = null;
      IValueAccessor valueAccessor = null;

      if (valueParent != null)
      {
        typeResult = valueParent.ReturnType.Type;
        objResult = valueParent.GetValue(objParent);
        // Each object is registered as it is entered, so a $ref read inside its own members can
        // already find it.
        iterRead.State.AddObject(objResult, iterRead);
        objAccessor = AccessorCache.GetAccessorFromObject(objResult);
      }
      else if (objResult != null)
      {
        iterRead.State.AddObject(objResult, iterRead);
        objAccessor = AccessorCache.GetAccessorFromObject(objResult);
      }

      while (iterRead.Read())
      {
        switch (iterRead.Node.Type)
        {
          case NodeType.Name:
            // Creation waits for the first member name so that a $type directive appearing before
            // the members can replace the declared type.
            if (objAccessor == null)
            {
              if (typeResult != null)
              {
                objAccessor = AccessorCache.GetAccessor(typeResult);
                objResult = objAccessor.CreateInstance();
                iterRead.State.AddObject(objResult, iterRead);
              }              
            }

            if (objAccessor != null)
            {
              // The accessor stays selected until a non-null value is assigned through it; a value
              // read while no accessor is selected is dropped below.
              valueAccessor = objAccessor.GetAccessor(iterRead.Node.Value);
            }

            break;
          case NodeType.Value:
            // A value straight after a directive is the directive's argument, not a member value.
            if (!string.IsNullOrEmpty(strMember))
            {
              switch (strMember)
              {
                case "$type":
                  { // if the accessor is using IL emit this will not be valid
                    // Once an accessor exists, whether from the parent value, a target or a
                    // created instance, a $type directive is ignored.
                    if (objAccessor == null)
                    {
                      Type typeStored; // stored type based on value in the json
                      if ((typeStored = AccessorCache.LookupTypeName(iterRead.Node.Value)) != null)
                      {
                        typeResult = typeStored; // the type will determine discovery of the accessor not the declared type
                      }
                    }
                    break;
                  }
                case "$ref":
                  {
                    // circular reference
                    int iPointer;
                    // A $ref that is not an integer is ignored; a valid one replaces the object
                    // being built with the earlier registered one.
                    if (int.TryParse(iterRead.Node.Value, out iPointer))
                    {
                      objResult = iterRead.State.FindObject(iPointer);
                    }
                    break;
                  }
              }
              // Cleared so the next value is treated as a member value again.
              strMember = string.Empty;
            }
            else 
            { // value within object
              objValue = ReadValue(iterRead, objResult, valueAccessor);
            }
            break;
          case NodeType.EnterObject:
          case NodeType.EnterArray:
            objValue = ReadValue(iterRead, objResult, valueAccessor);
            break;
          case NodeType.ExitObject:
            return objResult; // truncate the stack
          case NodeType.Directive:
            // Directive names are lowercased so $Type or $REF still match the cases above.
            strMember = iterRead.Node.Value.ToLower();
            break;

        }

        // A null value is never assigned, so a json null leaves the member at whatever it already
        // held.
        if (objValue != null)
        {
          if (valueAccessor != null)
          {
            // A non-null result from SetValue replaces the object being built; null keeps the
            // current one.
            objResult = valueAccessor.SetValue(objResult, objValue) ?? objResult;
          }
          // Both are cleared only after a non-null value, so the next name has to select its
          // accessor again.
          valueAccessor = null;
          objValue = null;
        }
      }

      return objResult;
    }
    
    #region Collection Deserialiser Methods    

    /// <summary>
    /// reads a json encoded array from an iterator into a .net object
    /// </summary>
    /// <param name="iterRead">iterator to read text from</param>
    /// <param name="objParent">object to be updated - optional</param>
    /// <param name="valueParent">value accessor for the object to be updated - optional</param>
    /// <returns>decoded object representation</returns>
    private static object ReadCollection(Iterator<InputState> iterRead, object objParent, IValueAccessor valueParent)
    {
      // An existing collection on the parent is filled in place, so decoded items are added after
      // any it already holds.
      object objResult = null;
      
      if (valueParent != null)
      {
        objResult = valueParent.GetValue(objParent);
      }

      IContainerAccessor containerAccessor;
      if (objResult != null)
      {
        containerAccessor = AccessorCache.GetContainerAccessorFromObject(objResult);
      }
      else
      { // create/cache a suitable accessor
        Type typeResult = null;
        if (valueParent != null)
        {
          typeResult = AcessorHelper.GetContainerType(valueParent.ReturnType);
        }
        // Untyped arrays, and declared types that give no container type, are gathered in an
        // ArrayList.
        typeResult = typeResult ?? typeof(ArrayList);
        containerAccessor = AccessorCache.GetContainerAccessor(typeResult);
        objResult = containerAccessor.CreateInstance();
      }

      // Every element is read with the container's item type as its declared type.
      NullAccessor itemAccessor = AccessorCache.CreateNullAccessor(containerAccessor.ItemType);

      IContainerAccessorDictionary dictionaryAccessor = containerAccessor as IContainerAccessorDictionary;

      NullAccessor keyAccessor = null;
      if (dictionaryAccessor != null)
      {
        keyAccessor = AccessorCache.CreateNullAccessor(dictionaryAccessor.KeyType);
      }

      while (iterRead.Read())
      {
        switch (iterRead.Node.Type)
        {
          case NodeType.EnterObject:
            // In a dictionary, each object element is a Key/Value pair as written by
            // OutputDictionaryEntry.
            if (dictionaryAccessor != null)
            {
              DictionaryEntry objItemEntry = ReadDictionaryEntry(iterRead, objResult, keyAccessor, itemAccessor);
              dictionaryAccessor.Add(objResult, objItemEntry.Key, objItemEntry.Value);
            }
            else
            {
              object objItemEntry = ReadValue(iterRead, objResult, itemAccessor);
              containerAccessor.Add(objResult, objItemEntry);
            }
            break;
          case NodeType.EnterArray:
          // Arrays and scalars go through the plain container Add even when the container is a
          // dictionary.
          case NodeType.Value: // encompasses text and array
            { 
              object objItem = ReadValue(iterRead, objResult, itemAccessor);
              containerAccessor.Add(objResult, objItem);
              break;
            }
          case NodeType.ExitArray:
            // A gathered ArrayList becomes a typed array of the item type unless the declared
            // member type can hold an ArrayList. An untyped root array is therefore always
            // converted.
            if (objResult is ArrayList && (valueParent == null || !typeof(ArrayList).IsAssignableFrom(valueParent.ReturnType.Type)))
            {
              objResult = ((ArrayList)objResult).ToArray(containerAccessor.ItemType.Type);
            }
            return objResult;
        }
      }

      // Reached only when the text ends before the closing bracket, in which case the ArrayList
      // conversion above is skipped.
      return objResult;
    }

    /// <summary>
    /// reads a json encoded dictionary entry from an iterator into a .net dictionary entry
    /// </summary>
    /// <param name="iterRead">iterator to read text from</param>
    /// <param name="objParent">object to be updated - optional</param>
    /// <param name="nullAccKey">accessor describing the key type</param>
    /// <param name="nullAccValue">accessor describing the value type</param>
    /// <returns>decoded dictionary entry</returns>
    private static DictionaryEntry ReadDictionaryEntry(Iterator<InputState> iterRead, object objParent, NullAccessor nullAccKey, NullAccessor nullAccValue)
    {
      DictionaryEntry objResultEntry = new DictionaryEntry();
     
      // Holds the last name seen; only the exact, case-sensitive names Key and Value are read into
      // the entry.
      string strMember = string.Empty;
      
      while (iterRead.Read())
      {
        switch (iterRead.Node.Type)
        {
          case NodeType.Name:
            strMember = iterRead.Node.Value;
            break;
          case NodeType.Value:
          case NodeType.EnterObject:
          case NodeType.EnterArray:
            switch (strMember)
            {
              case "Key":
                objResultEntry.Key = ReadValue(iterRead, objParent, nullAccKey);
                break;
              case "Value":
                objResultEntry.Value = ReadValue(iterRead, objParent, nullAccValue);
                break;
            }
            // Reset so a value is only paired with the name directly before it.
            strMember = string.Empty;
            break;
          case NodeType.ExitObject:
            return objResultEntry; // truncate the stack
        }
      }

      return objResultEntry;
    }

    #endregion

    #endregion

    #region Serialiser Helper Methods

    /// <summary>
    /// agnostic wrapper for outputting an object
    /// </summary>
    /// <param name="objFrom">object to encode as JSON text</param>
    /// <param name="writerDest">output for the JSON text</param>
    private static void OutputValue(object objFrom, TypeMeta typeMeta, IJSONWriter<OutputState> writerDest)
    {
      bool bWithType = false;
      // With no usable declared type, the runtime type decides and the object is flagged for a
      // type entry.
      if (typeMeta == null ||
          typeMeta.ValueType == ValueCode.Unknown ||
          typeMeta.ValueType == ValueCode.Custom)
      {
        // Null is written directly only here. A null with a known declared type continues below,
        // where a container writes as an empty array and an object as null.
        if (objFrom == null)
        {
          writerDest.WriteValue(null, null);
          return;
        }

        // cache control happens here
        typeMeta = AccessorCache.MetaCache[objFrom.GetType()];
        bWithType = true;
      }
      
      // The checks run in this order: a custom writer overrides everything, and a type that is
      // both assignable and iterable is written as a simple value. A type passing none of them
      // writes nothing.
      if (CustomTypes.Write(typeMeta.Return, writerDest, objFrom))
      { // intentionally does not check for anon types or IL
      }
      else if (typeMeta.IsAssignable) // simple types
      {
        writerDest.WriteValue(typeMeta, objFrom);
      }
      else if (typeMeta.CanIterate)
      {
        OutputContainer(objFrom, typeMeta, writerDest);
      }
      else if (typeMeta.IsCreateable)
      { // a concrete thing
        OutputObject(objFrom, typeMeta, writerDest, bWithType);
      }            
    }

    /// <summary>
    /// outputs a value as a json encoded object
    /// the value will be enumerated looking for nested values
    /// null values, if meant to be written to output, will display as null
    /// this assumes all member values of x type are x type
    /// if a value is of a type other than x and this is important then
    /// it is necessary to represent the type using $type followed by $value
    /// where $value is the json representation of a x type
    /// </summary>
    /// <param name="objFrom">object to be encoded as json</param>
    /// <param name="writerDest">output for the json text</param>
    private static void OutputObject(object objFrom, TypeMeta typeMeta, IJSONWriter<OutputState> writerDest, bool bAddType)
    {
      if (objFrom == null)
      {
        writerDest.WriteValue(typeMeta, null);
        return;
      }

      IObjectAccessor objAccessor = AccessorCache.GetAccessorFromObject(objFrom);
      Type typeResolved = objFrom.GetType();

      int dictRefKey;
      // A true result means the object is written as a reference using the number placed in
      // dictRefKey.
      bool bIsCircularReference = writerDest.State.CheckCircular(objFrom, writerDest, out dictRefKey);
      // A type entry is added when the runtime type differs from the declared base, e.g. a
      // subclass held in a base-typed member. This test is skipped for references.
      if (!bAddType && !bIsCircularReference)
      {
        bAddType = typeResolved != typeMeta.IntendedBase;
      }
      if(typeMeta.IsAnonymous)
      { // do not add type definitions to anonymous types
        bAddType = false;
      }

      // open the object, adding its type where extensions are enabled
      writerDest.EnterObject(typeResolved, bAddType && writerDest.WriteOptions.UseExtensions);
      
      if (bIsCircularReference)
      {
        // Without extensions, a repeated object is written as an empty object with no members.
        if (writerDest.WriteOptions.UseExtensions)
        {
          writerDest.WriteName("$ref");
          OutputValue(dictRefKey, null, writerDest);
        }
      }
      else
      {      
        foreach (IValueAccessor value in objAccessor)
        {
          object objItem = value.GetValue(objFrom);
          // Null members are omitted unless SerializeNullValues is set; on reading, a missing
          // member and a null one both leave the target member unchanged.
          if ((objItem != null) || writerDest.WriteOptions.SerializeNullValues)
          {
            writerDest.WriteName(value.Name);
            // The declared member type is passed on so a subclass value is detected and typed.
            OutputValue(objItem, value.ReturnType, writerDest);
          }
        }
      }

      writerDest.ExitObject();
    }

    /// <summary>
    /// outputs a list of objects as a json encoded array
    /// the objects will be enumerated writing their values to the json array
    /// this assumes all member values of an array are typed to the container
    /// if a value is of a type other than the container and this is important
    /// then it is necessary to represent the type using $type followed by $value
    /// where $value is the json representation of a container based on the
    /// original type definition
    /// </summary>
    /// <param name="writerDest">output for the json text</param>
    /// <param name="objFrom">object to encoded as json text</param>
    private static void OutputContainer(object objFrom, TypeMeta typeMeta, IJSONWriter<OutputState> writerDest)
    {
      // The brackets are written even for a null container, so a null collection comes out as an
      // empty array.
      writerDest.EnterCollection();

      if (objFrom != null)
      {
        // The accessor comes from the declared type meta, not from the runtime type of objFrom.
        IContainerAccessor containerAccessor = AccessorCache.GetContainerAccessor(typeMeta);
        
        // iterate the items in the collection an export them to the collection
        IContainerAccessorDictionary dictionaryAccessor = containerAccessor as IContainerAccessorDictionary;
        if (dictionaryAccessor != null)
        {
          foreach (object item in dictionaryAccessor.FetchItems(objFrom))
          {
            // Each entry becomes an object with Key and Value members so non-string keys can round
            // trip; ReadDictionaryEntry expects exactly these names.
            OutputDictionaryEntry((DictionaryEntry)item, dictionaryAccessor, writerDest);
          }
        }
        else
        {            
          foreach (object item in containerAccessor.FetchItems(objFrom))
          {
            OutputValue(item, containerAccessor.ItemType, writerDest);
          }
        }
      }

      writerDest.ExitCollection();
    }

    /// <summary>
    /// outputs a dictionary entry to a collection
    /// output will consist of Key and Value entries. This is to allow passing of non-string keys
    /// </summary>
    /// <param name="objItemFrom">object to encode as json text</param>
    /// <param name="dictionaryAccessor">accessor for object to be encoded as json text</param>
    /// <param name="writerDest">output for the json text</param>
    private static void OutputDictionaryEntry(DictionaryEntry objItemFrom, IContainerAccessorDictionary dictionaryAccessor, IJSONWriter<OutputState> writerDest)
    {
      writerDest.EnterObject(); // probably required rather than using stored type
      writerDest.WriteName("Key");
      OutputValue(objItemFrom.Key, dictionaryAccessor.KeyType, writerDest);
      writerDest.WriteName("Value");
      OutputValue(objItemFrom.Value, dictionaryAccessor.ItemType, writerDest);
      writerDest.ExitObject();
    }

    #endregion

    #region Private and Protected Members

    /// <summary>
    /// cache for accessors in the json export and import class
    /// </summary>
    private static ObjectAccessorCache _accessorCache = null;

    /// <summary>
    /// shared options for the json export and import class
    /// </summary>
    private static OutputOptions _optionsGlobal = null;

    private static CustomTypeCollection _customTypes = null;

    #endregion

  }
}
