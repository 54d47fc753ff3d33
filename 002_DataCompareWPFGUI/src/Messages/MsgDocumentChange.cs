/*
 * Immutable message carrying a document change type, fixed at construction and exposed through the
 * Change property.
 */
namespace DataCompare.WPFGUI.Messages {
    using DataCompare.WPFGUI.Messages.Constant;

    public class MsgDocumentChange {
        private readonly ChangeType _change;

        public MsgDocumentChange(ChangeType change) {
            _change = change;
        }

        public ChangeType Change {
            get { return _change; }
        }
    }
}
