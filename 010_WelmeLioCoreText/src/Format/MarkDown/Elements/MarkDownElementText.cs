/*
 * Carries a run of literal text. Both the structure and Tag are Text, and the string is never
 * null.
 */
using WelmeLio.Core.Text.Format.MarkDown.Constant;

namespace WelmeLio.Core.Text.Format.MarkDown.Elements {
    public class MarkDownElementText : MarkDownElement {
        private readonly string _text;

        public MarkDownElementText(string text, int start = 0, int end = 0)
            : base(StructureType.Text, start, end) {
            // A null text becomes empty, so Text and ToString, which gives "Text=" plus the text,
            // need no null checks.
            _text = text ?? string.Empty;
        }

        public override TagID Tag {
            get { return TagID.Text; }
        }

        public string Text {
            get { return _text; }
        }

        public override string ToString() {
            return "Text=" + _text;
        }
    }
}
