using System;

namespace WelmeLio.Core.WEB.Markup.ML.Elements;

/// <summary>
/// Type of content element that was parsed
/// </summary>
[Flags]
public enum StructureType
{
    /// <summary>
    /// Flags: TagSingle is the OR of open and close, so HasFlag(TagOpen) also holds for single
    /// tags.
    /// </summary>
    None = 0,           //element not defined
    TagOpen = 0x01,     //open tag and text
    TagClose = 0x02,    //close tag
    TagSingle = TagOpen | TagClose, //tag without text, is merely open or close
    Xml = 0x04,         //fully named <tag blah=blah> and can close as well - fully defined tag
    Directive = 0x08,   //primary to xml, but not xml - may differ in meaning from other structure types
    Comment = 0x10,     //<!--  
    Text = 0x20,        //text retrieved
    /// <summary>
    /// All sets the low sixteen bits, covering every flag above, for use as a mask.
    /// </summary>
    All = 0xFFFF        //all structures - general MASK

}
