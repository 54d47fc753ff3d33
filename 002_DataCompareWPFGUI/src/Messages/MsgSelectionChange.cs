/*
 * Immutable message carrying a selection change type, fixed at construction and exposed through
 * the Change property.
 */
namespace DataCompare.WPFGUI.Messages {
    using DataCompare.WPFGUI.Messages.Constant;

    public class MsgSelectionChange {
        private readonly ChangeType _change;

        public MsgSelectionChange(ChangeType change) {
            _change = change;
        }

        public ChangeType Change {
            get { return _change; }
        }
    }
}
