/*
 * Writes ready-made HTML fragments into an IHTMLProcessor by calling its OnOpenTag, OnTextBlock
 * and OnCloseTag in the order a parser would report them, passing the given parser along.
 * AddBasicStyle emits two meta tags and an optional style block, while AddTitleBlock and
 * AddMessage each emit a styled div that wraps one text block in an h2 or a p. Every open passed
 * false is matched by a close made from it with CreateClose, and closes come in reverse order of
 * opens, so the nesting stays balanced.
 */
using System;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Extensions
{
    public static class HTMLProcessorExtensions
    {
        public static void AddBasicStyle(this IHTMLProcessor htmlProcessor, IHTMLParser htmlParser, Func<string> funcStyle)
        { 
            HTMLElementOpen elementMeta;
            HTMLElementText elementText;
            string          strStyle = String.Empty;

            elementMeta = new HTMLElementOpen(TagID.meta);
            // The element was built with empty content, so the first ParsedParameters access
            // creates an empty bag and this indexer fills it from scratch.
            elementMeta.ParsedParameters[@"charset"] = @"utf-8";

            // The meta tags pass true and get no close call, while every open passed false below
            // is followed by a matching OnCloseTag.
            htmlProcessor.OnOpenTag(htmlParser, elementMeta, true);

            elementMeta = new HTMLElementOpen(TagID.meta);
            elementMeta.ParsedParameters[@"http-equiv"] = @"X-UA-Compatible";
            elementMeta.ParsedParameters[@"content"]    = @"IE=edge";

            htmlProcessor.OnOpenTag(htmlParser, elementMeta, true);

            // A null funcStyle, or one that returns null or empty text, adds nothing more, so only
            // the two meta tags are written.
            if(funcStyle != null)
            { 
                strStyle = funcStyle();
            }

            if(String.IsNullOrEmpty(strStyle) == false)
            {
                HTMLElementOpen elementStyle;

                elementStyle = new HTMLElementOpen(TagID.style);
                htmlProcessor.OnOpenTag(htmlParser, elementStyle, false);

                elementText  = new HTMLElementText(strStyle);
                htmlProcessor.OnTextBlock(htmlParser, elementText);

                // CreateClose takes the tag from the open element and links back to it, so the
                // close written here is for style.
                htmlProcessor.OnCloseTag(htmlParser, elementStyle.CreateClose());
            }
        }

        public static void AddTitleBlock(this IHTMLProcessor htmlProcessor, IHTMLParser htmlParser, string strTitle)
        { 
            HTMLElementOpen elementDiv;
            HTMLElementOpen elementH2;
            HTMLElementText elementText;

            elementDiv = new HTMLElementOpen(TagID.div);
            elementDiv.ParsedParameters.SetValue("style", "border: 1px solid black; background: #0d001a; margin-bottom: 4px; padding: 4px;");

            htmlProcessor.OnOpenTag(htmlParser, elementDiv, false);

            elementH2 = new HTMLElementOpen(TagID.h2);
            elementH2.ParsedParameters.SetValue("style", "color: white; margin: 0;");

            htmlProcessor.OnOpenTag(htmlParser, elementH2, false);

            elementText = new HTMLElementText(strTitle);
            htmlProcessor.OnTextBlock(htmlParser, elementText);

            // The h2 is closed before the div because it was opened inside it. Reversing these two
            // calls would cross the tags.
            htmlProcessor.OnCloseTag(htmlParser, elementH2.CreateClose());
            htmlProcessor.OnCloseTag(htmlParser, elementDiv.CreateClose());
        }

        /// <summary>
        /// The layout matches AddTitleBlock, but with a grey box and an italic p in place of the
        /// dark box and white h2. Despite its name, strTitle is written as the paragraph's text.
        /// </summary>
        public static void AddMessage(this IHTMLProcessor htmlProcessor, IHTMLParser htmlParser, string strTitle)
        { 
            HTMLElementOpen elementDiv;
            HTMLElementOpen elementP;
            HTMLElementText elementText;

            elementDiv = new HTMLElementOpen(TagID.div);
            elementDiv.ParsedParameters.SetValue("style", "background: #EDEDED; margin-bottom: 4px; padding: 4px;");

            htmlProcessor.OnOpenTag(htmlParser, elementDiv, false);

            elementP = new HTMLElementOpen(TagID.p);
            elementP.ParsedParameters.SetValue("style", "font-style: italic;");

            htmlProcessor.OnOpenTag(htmlParser, elementP, false);

            elementText = new HTMLElementText(strTitle);
            htmlProcessor.OnTextBlock(htmlParser, elementText);

            htmlProcessor.OnCloseTag(htmlParser, elementP.CreateClose());
            htmlProcessor.OnCloseTag(htmlParser, elementDiv.CreateClose());
        }
    }
}
