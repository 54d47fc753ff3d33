/*
 * Icon kinds for confirmation messages, with None as the zero default.
 */
namespace WelmeLio.Core.WPFGUI.Areas.Confirmation.Constant
{
    public enum MessageIconType
    {
        None = 0,

        Question = 1,

        Information = 2,

        Warning = 3,

        Error = 4
    }
}
