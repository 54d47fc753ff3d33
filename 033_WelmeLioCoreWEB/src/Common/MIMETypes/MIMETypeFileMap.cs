namespace WelmeLio.Core.WEB.Common.MIMETypes;

/// <summary>
/// A class for performing thread-safe File Type to MIME type queries.
/// This class makes it faster to look up a media type if you need do it for a
/// lot of files as the objects can be cached.
/// </summary>
public class MIMETypeFileMap
{
   #region Private Members

   /// <summary>
   /// Synchronization locking object to protect multi-threaded instances
   /// of this class.
   /// </summary>
   private readonly object _syncLock = new object();

   /// <summary>
   /// Replica file extention to MIME Type mapping
   /// </summary>
   private readonly System.Collections.Generic.Dictionary<string, MIMEType> _dictFileMap =
      new System.Collections.Generic.Dictionary<string, MIMEType>(
         System.StringComparer.InvariantCultureIgnoreCase);

   #endregion

   #region Public Methods

   /// <summary>
   /// Create a new MIMETypeFileMap instance.
   /// </summary>
   public MIMETypeFileMap() { }

   /// <summary>
   /// Prime the cache by looking up and caching MIMEType information for a file name.
   /// </summary>
   /// <param name="strFileName">File name to lookup and preload into the cache.</param>
   public void AddFileName(string strFileName)
   {
      // One lock guards both the extension parse and the dictionary, because Dictionary is not
      // safe for concurrent reads and writes.
      lock (_syncLock)
      {
         string strExt = _GetExtention(strFileName);
         _GetExtentionMIMEType(strExt);
      }
   }

   /// <summary>
   /// Prime the cache by looking up and caching MIMEType information for multiple file names.
   /// </summary>
   /// <param name="enumFileNames">File name enumerable object to lookup and preload into the cache.</param>
   public void AddFileNames(System.Collections.Generic.IEnumerable<string> enumFileNames)
   {
      lock (_syncLock)
      {
         // The lock is held for the whole loop, so a long or slow sequence blocks every other
         // lookup until it finishes.
         foreach (string strThis in enumFileNames)
         {
            string strExt = _GetExtention(strThis);
            _GetExtentionMIMEType(strExt);
         }
      }
   }

   /// <summary>
   /// Prime the cache by looking up and caching MIMEType information for a file extention.
   /// </summary>
   /// <param name="strExt">File extention to lookup and preload into the cache.</param>
   public void AddExtention(string strExt)
   {
      lock (_syncLock)
         _GetExtentionMIMEType(strExt);
   }

   /// <summary>
   /// Prime the cache by looking up and caching MIMEType information for multiple file extentions.
   /// </summary>
   /// <param name="enumExts">File name extention enumerable to lookup and preload into the cache.</param>
   public void AddExtentions(System.Collections.Generic.IEnumerable<string> enumExts)
   {
      lock (_syncLock)
      {
         foreach (string strThis in enumExts)
            _GetExtentionMIMEType(strThis);
      }
   }

   /// <summary>
   /// Clear the cache.
   /// </summary>
   public void Clear()
   {
      lock (_syncLock)
         _dictFileMap.Clear();
   }

   /// <summary>
   /// Get a MIME type object for a file name.
   /// </summary>
   /// <param name="strFileName">File name to lookup and return the media type.</param>
   /// <returns>MIMEType object for the files media type based off the extension.</returns>
   public MIMEType FromFileName(string strFileName)
   {
      lock (_syncLock)
      {
         // Only the extension is cached, never the full name, so "a.txt" and "b.TXT" share one
         // entry through the case-insensitive comparer.
         string strExt = _GetExtention(strFileName);
         return _GetExtentionMIMEType(strExt);
      }
   }

   /// <summary>
   /// Get a list of MIME type objects for a set of file names.
   /// </summary>
   /// <param name="enumFileNames">File name string enumerable object to lookup and return the
   /// media types.</param>
   /// <returns>List of MIME object types for the collection of files media types based off their respective extentions.</returns>
   public System.Collections.Generic.List<MIMEType> FromFileNames(System.Collections.Generic.IEnumerable<string> enumFileNames)
   {
      // A new list is built on each call, so callers own it and can change it without touching the
      // cache.
      System.Collections.Generic.List<MIMEType> lstMediaTypes = new System.Collections.Generic.List<MIMEType>();

      lock (_syncLock)
      {
         // Results keep the input order, one per name, and names with no usable extension add
         // MIMEType.Empty rather than being skipped.
         foreach (string strThis in enumFileNames)
         {
            string strExt = _GetExtention(strThis);
            lstMediaTypes.Add(_GetExtentionMIMEType(strExt));
         }
      }

      return lstMediaTypes;
   }

   /// <summary>
   /// Get a MIME type object for a file extention. Note this does not check for any file
   /// content about the media, so the result maybe incorret, in best case would be 
   /// application/octet-stream if extention can't be resolved to a media type.
   /// </summary>
   /// <remarks>
   /// This method runs through the following resolution path to determine the proper
   /// media type, in order of importance:
   /// 1. File Extention
   /// 2. Registry
   /// 3. Default - "application/octet-stream"
   /// To override the default setting, try "MIMEType.Parse() method.
   /// </remarks>
   /// <param name="strExt">File extention to lookup and return the media type.</param>
   /// <returns>MIMEType object for the file extention's media type.</returns>
   public MIMEType FromExtention(string strExt)
   {
      lock (_syncLock)
         return _GetExtentionMIMEType(strExt);
   }

   /// <summary>
   /// Get a list of MIMEType objects for a collection of file extentions. Note this
   /// does not check for any file content about the media, so the result maybe 
   /// incorret, in best case would be application/octet-stream if extention can't be resolved
   /// to a media type.
   /// </summary>
   /// <remarks>
   /// This method runs through the following resolution path to determine the proper
   /// media type, in order of importance:
   /// 1. File Extention
   /// 2. Registry
   /// 3. Default - "application/octet-stream"
   /// To override the default setting, try "MIMEType.Parse() method.
   /// </remarks>
   /// <param name="enumExts">Sequence of file extentions to lookup and return the
   /// media types.</param>
   /// <returns>List of MIME type objects for the extension's media type.</returns>
   public System.Collections.Generic.List<MIMEType> FromExtentions(System.Collections.Generic.IEnumerable<string> enumExts)
   {
      System.Collections.Generic.List<MIMEType> lstMediaTypes = new System.Collections.Generic.List<MIMEType>();

      lock (_syncLock)
      {
         foreach (string strThis in enumExts)
         {
            lstMediaTypes.Add(_GetExtentionMIMEType(strThis));
         }
      }

      return lstMediaTypes;
   }

   #endregion

   #region Private Methods

   /// <summary>
   /// Get the extention out of a file name.
   /// </summary>
   /// <param name="strFileName">File name to parse the extention out of.</param>
   /// <returns>Extention segment of the file name. If no extention or an error occurs,
   /// return String.Empty</returns>
   private string _GetExtention(string strFileName)
   {
      string strExt = string.Empty;
      try
      {
         // cleanup the filename, allow perm or relative uris for this method
         // note we still can do file names that look like "C:/abc.txt" then later
         // attempt to be converted like "file:///C:/abc.txt, the misque of it all!
         if (System.Uri.TryCreate(strFileName, System.UriKind.RelativeOrAbsolute, out var uri))
         {
            // it's an absolute good uri, takeout anything wierd like the scheme,
            // hostname or query strings...
            if(uri.IsAbsoluteUri)
               strFileName = uri.AbsolutePath;
         }

         // GetExtension returns the dot as well, for example ".txt", and gives an empty string
         // when there is no extension.
         strExt = System.IO.Path.GetExtension(strFileName);
      }
      catch (System.Exception) 
      { 
         // no probs...
      }

      // simple verification check, reject unsupported extentions...
      if (!string.IsNullOrEmpty(strExt) && strExt.Length > 50)
         strExt = string.Empty;

      return strExt;
   }

   /// <summary>
   /// Get the MIME type for a file extention. This class will first try a local cache, and then
   /// a registry lookup if the result is not in the cache.
   /// </summary>
   /// <param name="strExtention">Extention parse out subtype from.</param>
   /// <returns>MIMEType object for the specificed extention, return a non-null
   /// value on exception occurance.</returns>
   private MIMEType _GetExtentionMIMEType(string strExtention)
   {
      // Null or empty extensions are not cached, since a Dictionary key cannot be null, and they
      // always return MIMEType.Empty.
      if (string.IsNullOrEmpty(strExtention))
         return MIMEType.Empty;

      MIMEType mimeType = null;

      // replica check if the file extention is not defined in the dictionary. this is a bit
      // slow because of the volume of lookup up for registry keys, but this final result will
      // be cached...
      if (!_dictFileMap.TryGetValue(strExtention, out mimeType))
      {
         // The file extension table is tried first and the registry only when it gives null, so a
         // registry value never overrides the table.
         mimeType = MIMETypeHelper.FromFileExtension(strExtention);
         // Both lookups can be slow, so misses are cached too: an unknown extension stores
         // MIMEType.Empty and is not looked up again until Clear.
         if (mimeType == null)
            mimeType = MIMETypeHelper.FromRegistry(strExtention);

         // no joy on this file extention, return a default value...
         if (mimeType == null)
            mimeType = MIMEType.Empty;

         // cache this entry, ever so nice mr. fireman...
         _dictFileMap.Add(strExtention, mimeType);
      }

      return mimeType;
   }

   #endregion
}
