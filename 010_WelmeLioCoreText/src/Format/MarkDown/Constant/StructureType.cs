using System;

namespace WelmeLio.Core.Text.Format.MarkDown.Constant;

[Flags]
public enum StructureType
{
    /// <summary>
    /// Flags: combined values are bitwise ORs, so test them with HasFlag or a mask, not with
    /// equality.
    /// </summary>
    None = 0,
    TagOpen = 0x01, //open tag and text
    TagClose = 0x02, //close tag
    TagSingle = TagOpen | TagClose, //tag without text, is merely open or close
    HTMLOpen = 0x04, //html tag initialise
    HTMLClose = 0x08, //html tag close
    /// <summary>
    /// Both HTML bits set, as with TagSingle.
    /// </summary>
    HTMLSingle = HTMLOpen | HTMLClose,
    Text = 0x20, //text retrieved
}
