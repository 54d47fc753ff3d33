namespace WelmeLio.Core.Text.Format.MarkDown.Constant;

/// <summary>
/// Markdown node kinds; appended values keep the numbers of existing ones.
/// </summary>
public enum TagID
{
    None,       //not yet defined
    Text,       //raw text
    Paragraph,  //paragraph
    /// <summary>
    /// Header1 to Header6 are consecutive, so a level can be worked out as an offset from Header1.
    /// </summary>
    Header1,
    Header2,
    Header3,
    Header4,
    Header5,
    Header6,
    BlockQuote,
    BulletList,
    OrderedList,
    TaskList,
    ListItem,
    TaskItem,
    TaskItemDone,
    CodeBlock,
    CodeSpan,
    ThematicBreak,  //equivalent to HR
    Table,
    TableHeadRow,
    TableRow,
    TableCell,
    Strong,
    Emphasis,
    Strike,
    Link,
    Image,
    WikiLink,
    SoftBreak,      //represents a single newline in markdown - can either be a line break or a space
    HardBreak,      //Two spaces before newline, actual line break
    HTMLOpen,   //html
    HTMLClose,  //html
}
