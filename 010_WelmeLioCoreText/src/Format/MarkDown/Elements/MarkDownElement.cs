using WelmeLio.Core.Text.Collections;
using WelmeLio.Core.WEB.Markup.HTML.Document.Interface;
using WelmeLio.Core.Text.Format.MarkDown.Constant;

namespace WelmeLio.Core.Text.Format.MarkDown.Elements {
    /// <summary>
    /// Base element for the markdown document model.
    /// </summary>
    public abstract class MarkDownElement : IIdentifiable {
        /// <summary>
        /// Zero until GiveId assigns it; it is the only field that can change after construction.
        /// </summary>
        private ulong _id;
        private readonly StructureType _structure;
        private readonly int _start;
        private readonly int _end;

        /// <summary>
        /// Start is clamped to zero and End to no less than Start, so Length is never negative; for
        /// example start -3 and end -1 give Start 0, End 0, Length 0.
        /// </summary>
        protected MarkDownElement(StructureType structure, int start, int end) {
            _structure = structure;
            _start = start < 0 ? 0 : start;
            _end = end < _start ? _start : end;
        }

        /// <summary>
        /// The id given to this element.
        /// </summary>
        public ulong ID {
            get { return _id; }
        }

        /// <summary>
        /// The markdown structural role of this element.
        /// </summary>
        public StructureType Structure {
            get { return _structure; }
        }

        public int Start {
            get { return _start; }
        }

        public int End {
            get { return _end; }
        }

        public int Length {
            get { return _end - _start; }
        }

        /// <summary>
        /// The feature or semantic tag represented by this element.
        /// </summary>
        public virtual TagID Tag {
            get { return TagID.None; }
        }

        internal void GiveId(ulong id) {
            _id = id;
        }

        /// <summary>
        /// Both markdown and HTML openers count as open, so callers can pair them without checking
        /// the element type.
        /// </summary>
        public bool IsOpen() {
            if (_structure == StructureType.TagOpen) return true;
            if (_structure == StructureType.HTMLOpen) return true;
            return false;
        }

        /// <summary>
        /// Both markdown and HTML closers count as close. Elements of any other structure report
        /// neither open nor close.
        /// </summary>
        public bool IsClose() {
            if (_structure == StructureType.TagClose) return true;
            if (_structure == StructureType.HTMLClose) return true;
            return false;
        }
    }
}
