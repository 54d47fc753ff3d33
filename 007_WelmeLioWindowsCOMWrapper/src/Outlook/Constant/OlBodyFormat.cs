/*
 * Lists Outlook's mail body format codes, from zero for unspecified up to three for rich text.
 */
namespace WelmeLio.Windows.COMWrapper.Outlook.Constant
{
    /*
     * Outlook Constants Enumeration
     */
    public enum OlBodyFormat
    {
        olFormatUnspecified = 0,
        olFormatPlain = 1,
        olFormatHTML = 2,
        olFormatRichText = 3
    }
}
