/*
 * Immutable message reporting one activity panel change type, given to the constructor and
 * readable through the Change property.
 */
namespace DataCompare.WPFGUI.Messages {
    using DataCompare.WPFGUI.Messages.Constant;

    public class MsgActivityPanelChange {
        private readonly ChangeType _change;

        public MsgActivityPanelChange(ChangeType change) {
            _change = change;
        }

        public ChangeType Change {
            get { return _change; }
        }
    }
}
