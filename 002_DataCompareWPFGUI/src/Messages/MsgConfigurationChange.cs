/*
 * Immutable message reporting one configuration change type, set in the constructor and readable
 * afterwards through Change.
 */
namespace DataCompare.WPFGUI.Messages {
    using DataCompare.WPFGUI.Messages.Constant;

    public class MsgConfigurationChange {
        private readonly ChangeType _change;

        public MsgConfigurationChange(ChangeType change) {
            _change = change;
        }

        public ChangeType Change {
            get { return _change; }
        }
    }
}
