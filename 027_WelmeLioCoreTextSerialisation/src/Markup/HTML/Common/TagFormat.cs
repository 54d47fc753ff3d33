/*
 * Extension methods on TagID that sort tags into the fixed sets the HTML formatter uses to choose
 * layout: void tags with no closing tag, inline tags kept in the text flow, tags whose inner text
 * keeps its own layout, and block, auto-closing, embedded and allow-empty sets. Each method is a
 * switch over its own list, and the lists are independent of one another, so a tag such as dd
 * answers true to both IsBlock and IsInline. Any tag not listed, including Unknown, gets the
 * method's default answer.
 */
namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Common
{
    public static class TagFormat
    {
        public static bool IsEmbedded(this TagID tagID)
        {
            // Only script and style count; every other tag returns false.
            return tagID == TagID.script || tagID == TagID.style;
        }


        /// <summary>
        /// The listed tags never take a closing tag; HTMLFormatter pushes an opened tag onto its
        /// stack only when this is true, so a br is never waited on for a close.
        /// </summary>
        public static bool HasClose(this TagID tagID)
        {
            // Default is true, so any unlisted or unknown tag is expected to be closed.
            switch(tagID)
            {
                case TagID.area:
                case TagID.@base:
                case TagID.br:
                case TagID.col:
                case TagID.hr:
                case TagID.img:
                case TagID.input:
                case TagID.link:
                case TagID.meta:
                case TagID.param:
                    return false;
            }
            return true;
        }

        public static bool AllowEmpty(this TagID tagID)
        {
            // Only these six tags return true; any other tag, including Unknown, returns false.
            switch(tagID)
            {
                case TagID.a:
                case TagID.div:
                case TagID.script:
                case TagID.td:
                case TagID.textarea:
                case TagID.tr:
                    return true;
            }
            return false;
        }

        public static bool FormatedInnerText(this TagID tagID)
        {
            // HTMLFormatter turns off its text compiler's formatting after opening one of these
            // tags, so content inside them keeps its own line breaks and spacing.
            switch(tagID)
            {
                case TagID.code:
                case TagID.pre:
                case TagID.script:
                case TagID.style:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// return true if this tag can auto-close.
        /// </summary>
        public static bool IsAutoClose(this TagID tagID)
        {
            // The listed tags are those whose end tag HTML lets an author omit; every other tag
            // returns false.
            switch (tagID)
            {
                case TagID.body:
                case TagID.colgroup:
                case TagID.dd:
                case TagID.dt:
                case TagID.head:
                case TagID.html:
                case TagID.li:
                case TagID.optgroup:
                case TagID.option:
                case TagID.p:
                case TagID.tbody:
                case TagID.td:
                case TagID.tfoot:
                case TagID.th:
                case TagID.thead:
                case TagID.tr:
                    return true;
            }
            return false;
        }


        /// <summary>
        /// return true if this tag is block.
        /// </summary>
        public static bool IsBlock(this TagID tagID)
        {
            // br and hr are counted here as block tags, and any tag not listed returns false.
            switch(tagID)
            {
                case TagID.br:
                case TagID.address:
                case TagID.article:
                case TagID.aside:
                case TagID.audio:
                case TagID.blockquote:
                case TagID.canvas:
                case TagID.dd:
                case TagID.div:
                case TagID.dl:
                case TagID.fieldset:
                case TagID.figcaption:
                case TagID.figure:
                case TagID.footer:
                case TagID.form:
                case TagID.h1:
                case TagID.h2:
                case TagID.h3:
                case TagID.h4:
                case TagID.h5:
                case TagID.h6:
                case TagID.header:
                case TagID.hr:
                case TagID.main:
                case TagID.nav:
                case TagID.noscript:
                case TagID.ol:
                case TagID.output:
                case TagID.p:
                case TagID.pre:
                case TagID.section:
                case TagID.table:
                case TagID.tfoot:
                case TagID.ul:
                case TagID.video:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// return true if this tag is an inline.
        /// </summary>
        public static bool IsInline(this TagID tagID)
        {
            // HTMLFormatter uses this list to keep these tags inside the flowing text instead of
            // putting them on their own indented lines.
            switch(tagID)
            {
                case TagID.a:
                case TagID.abbr:
                case TagID.acronym:
                case TagID.b:
                case TagID.@base:
                case TagID.bdo:
                case TagID.big:
                case TagID.cite:
                case TagID.code:
                case TagID.dd:
                case TagID.dfn:
                case TagID.em:
                case TagID.font:
                case TagID.i:
                case TagID.img:
                case TagID.ins:
                case TagID.kbd:
                case TagID.label:
                case TagID.legend:
                case TagID.q:
                case TagID.samp:
                case TagID.small:
                case TagID.span:
                case TagID.strong:
                case TagID.sub:
                case TagID.sup:
                case TagID.tt:
                case TagID.u:
                case TagID.@var:
                    return true;
            }
            return false;
        }
    }
}
