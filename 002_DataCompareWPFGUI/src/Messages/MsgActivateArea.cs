/*
 * Immutable message carrying one activation area, set by the constructor and exposed only through
 * a read-only property.
 */
namespace DataCompare.WPFGUI.Messages {
    using DataCompare.Engine.Actions.Shared.Constant;

    public class MsgActivateArea {
        private readonly ActivationArea _area;

        public ActivationArea Area {
            get { return _area; }
        }

        public MsgActivateArea(ActivationArea area) {
            _area = area;
        }
    }
}
