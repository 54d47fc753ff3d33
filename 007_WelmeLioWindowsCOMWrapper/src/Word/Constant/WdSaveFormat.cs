/*
 * Lists Word's save-format codes for HTML output, and the numbers must equal Word's own values.
 */
namespace WelmeLio.Windows.COMWrapper.Word.Constant
{
    public enum WdSaveFormat
    {
        wdFormatHTML = 8,
        wdFormatFilteredHTML = 10
    }
}
