/*
 * Predicates that sort HTML elements into groups by their NameID, for passing to searches such as
 * TagStack.Find, which MetaTextSize uses with ScriptContainer to skip text inside script or style.
 * Most of them dereference the element directly and so expect non-null input; MediaElement and
 * ContentElement return false for null. ContentElement is the only one that also looks at
 * attributes.
 */
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;

namespace WelmeLio.Core.WEB.Markup.HTML.Meta
{
    public static class MetaFilters
    {
        /// <summary>
        /// TextContaminator matches these two tags as well and adds a.
        /// </summary>
        public static bool ScriptContainer(HTMLElement htmlElement)
        {
            switch (htmlElement.NameID)
            {
                case TagID.script:
                case TagID.style:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Sectioning and layout tags. BlockContainerProcess repeats this set and adds the
        /// BlockContaminator tags, so keep the three lists in step when changing any of them.
        /// </summary>
        public static bool BlockContainer(HTMLElement htmlElement)
        {
            switch (htmlElement.NameID)
            {
                case TagID.article:
                case TagID.body:
                case TagID.div:
                case TagID.footer:
                case TagID.header:
                case TagID.main:
                case TagID.section:
                    return true;
                default:
                    return false;
            }
        }
        public static bool BlockContaminator(HTMLElement htmlElement)
        {
            switch (htmlElement.NameID)
            {
                case TagID.button:
                case TagID.form:
                case TagID.noframes:
                case TagID.noscript:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true for the union of BlockContainer and BlockContaminator: div and form both
        /// give true, and a tag in neither list gives false.
        /// </summary>
        public static bool BlockContainerProcess(HTMLElement htmlElement)
        {
            switch (htmlElement.NameID)
            {
                case TagID.article:
                case TagID.body:
                case TagID.div:
                case TagID.footer:
                case TagID.header:
                case TagID.main:
                case TagID.section:
                    return true;
                case TagID.button:
                case TagID.form:
                case TagID.noframes:
                case TagID.noscript:
                    // This means a complete block is not processed
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Tags whose children are list items, table rows or figure parts rather than running text.
        /// </summary>
        public static bool StructureContainer(HTMLElement htmlElement)
        {
            switch (htmlElement.NameID)
            {
                case TagID.dl:
                case TagID.figure:
                case TagID.ol:
                case TagID.table:
                case TagID.ul:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Elements that hold text directly; TextContainerSpecific is the subset without the
        /// headings, li, p and td.
        /// </summary>
        public static bool TextContainer(HTMLElement htmlElement)
        {
            switch (htmlElement.NameID)
            {
                case TagID.blockquote:
                case TagID.code:
                case TagID.figcaption:
                case TagID.h1:
                case TagID.h2:
                case TagID.h3:
                case TagID.h4:
                case TagID.h5:
                case TagID.h6:
                case TagID.kbd:
                case TagID.li:
                case TagID.p:
                case TagID.pre:
                case TagID.samp:
                case TagID.td:
                    return true;
                default:
                    return false;
            }
        }

        public static bool TextContainerSpecific(HTMLElement htmlElement)
        {
            switch (htmlElement.NameID)
            {
                case TagID.blockquote:
                case TagID.code:
                case TagID.figcaption:
                case TagID.kbd:
                case TagID.pre:
                case TagID.samp:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Overlaps ScriptContainer, matching script and style, and adds a.
        /// </summary>
        public static bool TextContaminator(HTMLElement htmlElement)
        {
            switch (htmlElement.NameID)
            {
                case TagID.a:
                case TagID.script:
                case TagID.style:
                    return true;
            }

            return false;

        }

        public static bool MediaElement(HTMLElement htmlElement)
        {
            // The null check lets callers pass a possibly missing element without testing it
            // first.
            if (htmlElement == null)
                return false;

            switch (htmlElement.NameID)
            {
                case TagID.img:
                case TagID.video:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Takes only opening tags because some cases read attributes; most listed tags return true
        /// outright, while font, img and video depend on their parameters.
        /// </summary>
        public static bool ContentElement(HTMLElementOpen elementOpen)
        {
            if (elementOpen == null)
                return false;

            switch (elementOpen.NameID)
            {
                case TagID.@base:
                case TagID.article:
                case TagID.code:
                case TagID.kbd:
                case TagID.pre:
                case TagID.samp:
                case TagID.h1:
                case TagID.h2:
                case TagID.h3:
                case TagID.h4:
                case TagID.h5:
                case TagID.h6:
                case TagID.p:
                case TagID.blockquote:
                case TagID.cite:
                case TagID.figcaption:
                case TagID.figure:
                case TagID.q:
                case TagID.table:
                case TagID.td:
                case TagID.th:
                case TagID.tr:
                case TagID.dd:
                case TagID.dl:
                case TagID.dt:
                case TagID.li:
                case TagID.ol:
                case TagID.ul:
                case TagID.b:
                case TagID.big:
                case TagID.del:
                case TagID.em:
                case TagID.i:
                case TagID.ins:
                case TagID.s:
                case TagID.small:
                case TagID.strike:
                case TagID.strong:
                case TagID.u:
                    return true;
                case TagID.font:
                    // font qualifies only when ParsedParameters reports a value for color or size,
                    // so a bare font tag returns false.
                    return elementOpen.ParsedParameters.HasAnyValue(new string[] { "color", "size" });
                case TagID.img:
                case TagID.video:
                    // Example: an img with src="a.png" returns true, while an img without src
                    // returns false.
                    return elementOpen.ParsedParameters.HasValue("src");
                case TagID.a:
                case TagID.br:
                case TagID.hr:
                    return true;
            }

            // Any tag not listed above falls through to false.
            return false;
        }
    }
}
