/*
 * Marks the close of a markdown feature. The structure is always TagClose, and Tag reports the
 * given tag.
 */
using WelmeLio.Core.Text.Format.MarkDown.Constant;

namespace WelmeLio.Core.Text.Format.MarkDown.Elements {
    public class MarkDownElementClose : MarkDownElement {
        private readonly TagID _tag;

        public MarkDownElementClose(TagID tag, int start = 0, int end = 0)
            : base(StructureType.TagClose, start, end) {
            _tag = tag;
        }

        public override TagID Tag {
            get { return _tag; }
        }

        /// <summary>
        /// Prints the tag name after a slash, so a Link close gives "/Link".
        /// </summary>
        public override string ToString() {
            return "/" + _tag.ToString();
        }
    }
}
