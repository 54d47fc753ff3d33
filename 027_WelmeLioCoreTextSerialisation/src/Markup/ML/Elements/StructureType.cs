namespace WelmeLio.Core.Text.Serialisation.Markup.ML.Elements
{
  /// <summary>
  /// Order of members sets their numeric values, so a member added anywhere but the end changes
  /// every value after it.
  /// </summary>
  public enum StructureType
  {
    /// <summary>
    ///   The element is an open openning element
    ///     <tag>
    /// </summary>
    TagOpen,

    /// <summary>
    ///   The element is an closing element
    ///     </tag>
    /// </summary>
    TagClose,
    /// <summary>
    ///   The element is a single standalone element
    ///     <tag/>
    /// </summary>
    TagSingle,

    /// <summary>
    ///   The element is fragment of Xml ?xml ?>
    /// </summary>
    Xml,

    /// <summary>
    ///   The element is a directive
    ///     <? ?>
    /// </summary>
    Directive,
    
    /// <summary>
    ///   The element is a commnet
    ///     <!--  -->
    /// </summary>
    Comment,

    /// <summary>
    ///   The element is text
    ///     foo bar
    /// </summary>
    Text
  }
}
