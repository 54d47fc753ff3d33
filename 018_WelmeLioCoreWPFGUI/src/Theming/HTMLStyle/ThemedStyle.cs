/*
 * Produces CSS for themed HTML by resolving tokens such as {Foreground} in a fixed stylesheet
 * template against the properties of an HTMLStyleColors object. One TokenProcessor, built in the
 * constructor, serves both the built-in template and any caller text passed to ProcessBlock. Its
 * post-processor shortens opaque #FF-prefixed colour text before it reaches the CSS.
 */
using System;
using WelmeLio.Core.Text.Serialisation.Scripting;
using WelmeLio.Core.Text.Serialisation.Scripting.Parser;
using WelmeLio.Core.Text.Serialisation.Scripting.Resolver;

namespace WelmeLio.Core.WPFGUI.Theming.HTMLStyle
{
    public class ThemedStyle
    {
        private readonly TokenProcessor _tokenProcessor;
        /// <summary>
        /// In this verbatim string, doubled quotes become single quotes in the output. Literal CSS
        /// braces are written doubled ({{ }}) while tokens use single braces, and any new rule
        /// added here must follow the same form.
        /// </summary>
        private readonly string _styleTemplate =
            @"body
            {{
			    font-size: {FontSize}pt;
			    font-family: {FontFamily};
                color: {Foreground};
                background-color: {Background};
                margin: {BodyMargin}px;

                scrollbar-arrow-color: {ScrollArrow};
                scrollbar-face-color: {ScrollThumb};
                scrollbar-highlight-color: {ScrollThumbBorder};
                scrollbar-3dlight-color: {ScrollThumbBorder};
                scrollbar-darkshadow-color: {ScrollThumbBorder};
                scrollbar-shadow-color: {ScrollThumbBorder};
                scrollbar-track-color: {Background};
			}}
			h1 {{ font-size: 160%; }}
			h2 {{ font-size: 140%; }}
			h3 {{ font-size: 130%; }}
			h4 {{ font-size: 120%; }}
			h5 {{ font-size: 110%; }}
			h6 {{ font-size: 100%; }}
			h1, h2, h3, h4, h5, h6
            {{
			    font-family: {FontFamily};
                margin: 10px 0 10px 0;
			}}
			h1
            {{
			    color: {H1};
			}}
			h2, h3, h4, h5, h6
            {{
			    color: {HX};
			}}

            a {{
                color: {Link};
                text-decoration: underline;
                text-decoration-color: {Link};
            }}
            a:visited {{
                color: {Link};
                text-decoration: underline;
                text-decoration-color: {Link};
            }}
            a:active {{
                color: {Link};
                text-decoration: underline;
                text-decoration-color: {Link};
            }}
            a:hover {{
                color: {LinkHover};
                text-decoration: underline;
                text-decoration-color: {LinkHover};
            }}

            table
            {{
                border-collapse: collapse;
            }}
            td, th
            {{
                vertical-align: top;
                text-align: left;
            }}
            img
            {{
                display: block;
                max-width: 90%;
                margin-left: auto;
                margin-right: auto;
                border: 0;
            }}
            pre
            {{
                display: block;
                padding: 9.5px;
                margin: 0 0 10px;
                font-size: 95%;
                line-height: 1.42857143;
                color: {PreFore};
                word-break: break-all;
                word-wrap: break-word;
                background-color: {PreBack};
                border: 1px solid {PreBorder};
                border-radius: 4px;
            }}
            code, kbd, pre, samp
            {{
                font-family: Menlo,Monaco,Consolas,""Courier New"",monospace;
            }}
            blockquote
            {{
                background: {QuoteBack};
                border-left: 5px solid {QuoteBorder};
                margin: 1.5em 10px;
                padding: 0.5em 10px;
                quotes: ""\201C""""\201D""""\2018""""\2019""
            }}
            blockquote:before
            {{
                color: {QuoteFore};
                content: open-quote;
                font-size: 3em;
                line-height: 0.1em;
                margin-right: 0.25em;
                vertical-align: -0.4em;
            }}
            blockquote p
            {{
                margin: 5px;
            }}";

        public ThemedStyle(HTMLStyleColors styleColors)
        {
            // The processor is created once and kept, and it resolves against the HTMLStyleColors
            // object given here, whose colour getters query the supplier on each read.
            _tokenProcessor = CreateProcessor(styleColors);
        }

        public string GetBasicStyle()
        {
            // GetBasicStyle and ProcessBlock differ only in their source text: both go through the
            // same processor, resolver and post-processor. A block passed to ProcessBlock can
            // therefore use the same tokens as the template.
            return _tokenProcessor.ResolveStringTokens(_styleTemplate, String.Empty);
        }

        public string ProcessBlock(string source)
        {
            return _tokenProcessor.ResolveStringTokens(source, String.Empty);
        }

        private static TokenProcessor CreateProcessor(HTMLStyleColors styleColors)
        {
            // The resolver takes the colours object as its source, and the template's token names
            // are exactly that object's property names.
            var resolver = new TokenResolverObject(styleColors);
            return new TokenProcessor(new TokenParserDirect(), resolver)
            {
                PostProcessor = s => String.IsNullOrEmpty(s) ? String.Empty : s.Replace("#FF", "#")
            };
        }
    }
}
