namespace WelmeLio.Core.Text.Format.MarkDown.Editing.Constant;
/// <summary>
/// Editing families that decide how a selection is widened before an edit is applied.
/// </summary>
public enum MarkDownEditFamily
{
    Inline,         //expand caret to selected word
    Block,          //expand caret to line boundary
    InlineExternal, //prompt for URL
    BlockExternal,  //wrap text with fences
}
