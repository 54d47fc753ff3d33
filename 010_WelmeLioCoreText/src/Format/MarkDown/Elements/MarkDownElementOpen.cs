/*
 * An opening markdown element with a name/value parameter bag that is created on demand.
 * HasParameters and Parameter never create the bag; only Parameters and SetParameter do. ToString
 * joins the tag name with a suffix from Describe, which subclasses may override.
 */
using WelmeLio.Core.Text.Collections;
using WelmeLio.Core.Text.Format.MarkDown.Constant;

namespace WelmeLio.Core.Text.Format.MarkDown.Elements {
    public class MarkDownElementOpen : MarkDownElement {
        private readonly TagID _tag;
        private ParameterBag _parameters;

        public MarkDownElementOpen(StructureType structure, TagID tag, int start = 0, int end = 0)
            : base(structure, start, end) {
            _tag = tag;
        }

        public override TagID Tag {
            get { return _tag; }
        }

        /// <summary>
        /// Parameter storage, allocated on first use.
        /// </summary>
        public ParameterBag Parameters {
            get {
                // Reading this property creates the bag even when nothing is ever stored in it.
                return _parameters ?? (_parameters = new ParameterBag());
            }
        }

        public bool HasParameters {
            get { return _parameters != null && _parameters.Count > 0; }
        }

        /// <summary>
        /// Returns empty for an empty name, a missing bag, an absent key or a stored null, so
        /// callers can test Length instead of checking for null.
        /// </summary>
        public string Parameter(string name) {
            if (_parameters == null || string.IsNullOrEmpty(name)) return string.Empty;
            if (!_parameters.Contains(name)) return string.Empty;
            return _parameters[name] ?? string.Empty;
        }

        /// <summary>
        /// An empty name is ignored, and a null value is stored as empty so Parameter stays
        /// non-null.
        /// </summary>
        public void SetParameter(string name, string value) {
            if (string.IsNullOrEmpty(name)) return;
            Parameters[name] = value ?? string.Empty;
        }

        public override string ToString() {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append(_tag.ToString());

            string described = Describe();
            if (described.Length > 0) builder.Append(described);
            return builder.ToString();
        }

        /// <summary>
        /// Chooses the suffix by tag. A Link with href "a.md", label "x" and no title gives
        /// ":a.md[x]"; adding title "t" gives ":a.md=t[x]".
        /// </summary>
        protected virtual string Describe() {
            if (_tag == TagID.Link) {
                string href = Parameter("href");
                string title = Parameter("title");
                string label = Parameter("label");
                if (title.Length == 0) return ":" + href + "[" + label + "]";
                return ":" + href + "=" + title + "[" + label + "]";
            }

            if (_tag == TagID.Image) {
                string src = Parameter("src");
                string title = Parameter("title");
                string alt = Parameter("alt");
                if (title.Length == 0) return ":" + src + "[" + alt + "]";
                return ":" + src + "=" + title + "[" + alt + "]";
            }

            // With no name, only the target is printed after "="; otherwise the result is
            // ":name=target".
            if (_tag == TagID.WikiLink) {
                string name = Parameter("name");
                string target = Parameter("target");
                if (name.Length == 0) return "=" + target;
                return ":" + name + "=" + target;
            }

            if (_tag == TagID.CodeSpan) return "=" + Parameter("text");

            // Other tags use the first non-empty value among info, align, check and text. If none
            // is set, the suffix is empty and ToString prints the bare name.
            string info = Parameter("info");
            string align = Parameter("align");
            string check = Parameter("check");
            string text = Parameter("text");
            if (info.Length > 0) return ":" + info;
            if (align.Length > 0) return ":" + align;
            if (check.Length > 0) return ":" + check;
            if (text.Length > 0) return "=" + text;

            return string.Empty;
        }
    }
}
