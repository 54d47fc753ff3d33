/*
 * Opens an HTML tag embedded in markdown. Tag is fixed to HTMLOpen, HtmlTag holds the HTML-side
 * tag, and the inherited parameter bag carries a block flag.
 */
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using StructureType = WelmeLio.Core.Text.Format.MarkDown.Constant.StructureType;

namespace WelmeLio.Core.Text.Format.MarkDown.Elements {
    public class MarkDownElementHTMLOpen : MarkDownElementOpen {
        private readonly TagID _htmlTag;
        private readonly string _markup;

        public MarkDownElementHTMLOpen(StructureType structure, TagID htmlTag, string markup, int start = 0, int end = 0)
            : base(structure, WelmeLio.Core.Text.Format.MarkDown.Constant.TagID.HTMLOpen, start, end) {
            _htmlTag = htmlTag;
            _markup = markup ?? string.Empty;
        }

        public TagID HtmlTag {
            get { return _htmlTag; }
        }

        public string Markup {
            get { return _markup; }
        }

        /// <summary>
        /// Reads the parameter without creating the bag, so an element that was never marked reads
        /// false.
        /// </summary>
        public bool IsHtmlBlock {
            get { return Parameter("block").Length > 0; }
        }

        /// <summary>
        /// A null or empty kind is stored as "6". Any stored value makes IsHtmlBlock true.
        /// </summary>
        public void SetHtmlBlock(string kind = null) {
            if (string.IsNullOrEmpty(kind)) kind = "6";
            SetParameter("block", kind);
        }

        public override string ToString() {
            return "HTML=" + _markup;
        }

        protected override string Describe() {
            return "=" + _markup;
        }
    }
}
