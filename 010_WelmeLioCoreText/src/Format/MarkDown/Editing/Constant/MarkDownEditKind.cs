/*
 * Lists the markdown edit actions: four inline styles, six heading levels, quote and three list
 * kinds, rule, link, image, code block and table.
 */
namespace WelmeLio.Core.Text.Format.MarkDown.Editing.Constant;
public enum MarkDownEditKind
{
    Bold,
    Italic,
    Strike,
    Code,

    Heading1,
    Heading2,
    Heading3,
    Heading4,
    Heading5,
    Heading6,

    Quote,
    BulletList,
    NumberList,
    TaskList,

    Rule,

    Link,
    Image,
    CodeBlock,

    Table,

}
