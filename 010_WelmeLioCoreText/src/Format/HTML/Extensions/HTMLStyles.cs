/*
 * Supplies a fixed CSS stylesheet as a string, with no state and nothing computed. Its
 * GetBasicStyle method fits the Func<string> parameter of HTMLProcessorExtensions.AddBasicStyle,
 * which places the returned text inside a style element when it is not empty.
 */
namespace WelmeLio.Core.WEB.Extensions
{
    public static class HTMLStyles
    { 
        /// <summary>
        /// Returns the same literal on every call. Because it is a verbatim string, the line breaks
        /// and the leading tabs and spaces from the source stay in the returned CSS. Each doubled
        /// quote stands for one quote character, so a font name such as Courier New comes out
        /// quoted once.
        /// </summary>
        public static string GetBasicStyle()
        {
            // The rules set body text and margin and scale h1 through h6 from 160% down to 100%.
            // They colour h1 apart from the other headings and style links, tables, images,
            // preformatted code and blockquotes. The blockquote:before rule draws an opening mark
            // through content: open-quote.
            return @"body
                    {
			            font-size: 100%;
			            font-family: Arial, Helvetica, sans-serif;
                        color: #212f3d;
                        margin: 10px;
			        }
			        h1 { font-size: 160%; }
			        h2 { font-size: 140%; }
			        h3 { font-size: 130%; }
			        h4 { font-size: 120%; }
			        h5 { font-size: 110%; }
			        h6 { font-size: 100%; }
			        h1, h2, h3, h4, h5, h6
                    {
			            font-family: Arial, Helvetica, sans-serif;
                        margin: 10px 0 10px 0;
			        }
			        h1
                    {
			            color: #0b6189;
			        }
			        h2, h3, h4, h5, h6
                    {
			            color: #0f89c2;
			        }


                    a:visited {
                        color: #2c2a34;
                    }

                    a:active {
                        color: #2c2a34;
                    }

                    a:hover {
                        color: #6652b5;
                        text-decoration: underline;
                    }

                    table
                    {
                        border-collapse: collapse;
                    }
                    td, th
                    {
                        vertical-align: top;
                        text-align: left;
                    }
                    img
                    {
                        display: block;
                        max-width: 90%;
                        margin-left: auto;
                        margin-right: auto;
                        border: 0;
                    }
                    pre
                    {
                        display: block;
                        padding: 9.5px;
                        margin: 0 0 10px;
                        font-size: 13px;
                        line-height: 1.42857143;
                        color: #333;
                        word-break: break-all;
                        word-wrap: break-word;
                        background-color: #f5f5f5;
                        border: 1px solid #ccc;
                        border-radius: 4px;
                    }
                    code, kbd, pre, samp
                    {
                        font-family: Menlo,Monaco,Consolas,""Courier New"",monospace;
                    }
                    blockquote
                    {
                        background: #E9E9E9;
                        border-left: 5px solid #BDBDBE;
                        margin: 1.5em 10px;
                        padding: 0.5em 10px;
                        quotes: ""\201C""""\201D""""\2018""""\2019""
                    }
                    blockquote:before
                    {
                        color: #BDBDBE;
                        content: open-quote;
                        font-size: 3em;
                        line-height: 0.1em;
                        margin-right: 0.25em;
                        vertical-align: -0.4em;
                    }
                    blockquote p
                    {
                        margin: 5px;
                    }";
        }
    }
}
