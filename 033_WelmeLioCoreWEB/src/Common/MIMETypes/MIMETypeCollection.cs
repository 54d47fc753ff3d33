namespace WelmeLio.Core.WEB.Common.MIMETypes;

/// <summary>
/// Container object for a collection of MIME types sorted by preference.
/// </summary>
public class MIMETypeCollection
{
   #region Private Members

   /// <summary>
   /// List of MIME types sorted by priority.
   /// </summary>
   private readonly System.Collections.Generic.List<MIMEType> _lstTypes =
      new System.Collections.Generic.List<MIMEType>();

   #endregion

   #region Public Methods

   /// <summary>
   /// Create a new instance of a MIMETypeCollection object.
   /// </summary>
   public MIMETypeCollection()
   {
      // nothing new to do here...
   }

   /// <summary>
   /// Create a new instance of a MIMETypeCollection object.
   /// </summary>
   /// <param name="strCompiledNew">String of set of MIME types. Example string is
   /// "text/html; q=0.5, text/*; q=0.9, image/tiff; q=0.1"</param>
   public MIMETypeCollection(string strCompiledNew)
   {
      Add(strCompiledNew);
   }

   /// <summary>
   /// Add a new MIMEType to the MIME type collection.
   /// </summary>
   /// <param name="mtNew">New MIME type object to insert into the collection.</param>
   public void Add(MIMEType mtNew)
   {
      // Duplicates are dropped silently, so adding a type that already compares equal to an entry
      // leaves the collection unchanged.
      _InsertEntry(mtNew);
   }

   /// <summary>
   /// Add a new MIMEType to the MIME type collection.
   /// </summary>
   /// <param name="strCompiledTypes">String of set of MIME types that will be parsed and added
   /// to this collection. Example string is "text/html; q=0.5, text/*; q=0.9, image/tiff; q=0.1"</param>
   public void Add(string strCompiledTypes)
   {
      string[] strTypes = strCompiledTypes.Split(',');
      foreach (string strRawType in strTypes)
         _InsertEntry(MIMEType.Parse(strRawType));
   }

   /// <summary>
   /// Get the index in the MIMETypeCollection that corresponds to the item.
   /// </summary>
   /// <param name="mimeType"><see cref="MIMEType"/> to look in the collection and find its index.</param>
   /// <returns>The index of the mimeType if found or -1 if it is not found.</returns>
   public int IndexOf(MIMEType mimeType)
   {
      // BinarySearch needs the list kept in sorted order, which holds only because every insert
      // goes through _InsertEntry.
      int iLastIndex = _lstTypes.BinarySearch(mimeType);
      if(iLastIndex >= 0)
         return iLastIndex;
      else
         return -1;
   }

   /// <summary>
   /// Returns whether or not the <see cref="MIMEType"/> object is contained in the collection.
   /// </summary>
   /// <param name="mimeType"><see cref="MIMEType"/> to look in the collection and return whether
   /// or not it exists.</param>
   /// <returns>True if the mimeType is found in the collection or false if it is not.</returns>
   public bool Contains(MIMEType mimeType)
   {
      return !(IndexOf(mimeType) == -1);
   }

   /// <summary>
   /// Clear all MIME types from this collection.
   /// </summary>
   public void Clear()
   {
      _lstTypes.Clear();
   }

   /// <summary>
   /// Returns this object as compiled one-liner string, example output:
   /// "text/html, text/*, image/tiff"
   /// </summary>
   /// <returns>Compiled string object.</returns>
   public override string ToString()
   {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();

      int iPos = 0;
      foreach (MIMEType mtThis in _lstTypes)
      {
         // The separator goes before every entry but the first, so an empty collection gives an
         // empty string and one entry gives no comma.
         if(iPos > 0)
            sb.Append(", ");

         // Only the main and sub type are written, so parameters such as q values are not kept in
         // the output.
         sb.Append(mtThis.MainType);
         sb.Append('/');
         sb.Append(mtThis.SubType);

         iPos++;
      }

      return sb.ToString();
   }

   #endregion

   #region Private Implementation

   private void _InsertEntry(MIMEType mtNew)
   {
      // A negative result is the bitwise complement of the sorted insert position, so ~iInsert
      // keeps the order that IndexOf relies on.
      int iInsert = _lstTypes.BinarySearch(mtNew);
      if (iInsert < 0)
         _lstTypes.Insert(~iInsert, mtNew);

      // we already have this entry skip it, we don't need dups...
   }

   #endregion
}
