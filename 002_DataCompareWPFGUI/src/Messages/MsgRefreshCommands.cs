/*
 * Message with no fields or members, so only its type tells receivers apart.
 */
namespace DataCompare.WPFGUI.Messages {
    public class MsgRefreshCommands {
    }
}
