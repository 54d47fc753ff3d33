/*
 * Closes an HTML tag embedded in the markdown model. The markdown Tag is fixed to HTMLClose,
 * HtmlTag keeps the HTML-side tag and Markup keeps the raw text.
 */
using WelmeLio.Core.WEB.Markup.HTML.Constant;

namespace WelmeLio.Core.Text.Format.MarkDown.Elements {
    public class MarkDownElementHTMLClose : MarkDownElementClose {
        private readonly TagID _htmlTag;
        private readonly string _markup;

        /// <summary>
        /// TagID here means the HTML constant, so the markdown tag is fully qualified. The base
        /// class sets the structure to TagClose.
        /// </summary>
        public MarkDownElementHTMLClose(TagID htmlTag, string markup, int start, int end)
            : base(WelmeLio.Core.Text.Format.MarkDown.Constant.TagID.HTMLClose, start, end) {
            _htmlTag = htmlTag;
            _markup = markup ?? string.Empty;
        }

        public TagID HtmlTag {
            get { return _htmlTag; }
        }

        public string Markup {
            get { return _markup; }
        }

        public override string ToString() {
            return "HTML=" + _markup;
        }
    }
}
