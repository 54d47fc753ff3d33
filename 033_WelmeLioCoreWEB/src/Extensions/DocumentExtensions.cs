/*
 * Gives an HTML document its html, head and body nodes and adds a small default stylesheet inside
 * the head.
 */
using WelmeLio.Core.WEB.Markup.HTML.Document;
using WelmeLio.Core.WEB.Markup.HTML.Document.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Elements;

namespace WelmeLio.Core.WEB.Extensions;

public static class DocumentExtensions
  {

  
  public static IHTMLNode EnsureStructure( this HTMLDocument htmlDocument)
    {
    IHTMLNode htmlHTML  = htmlDocument.AddPath("html");                          


    htmlHTML.AddPath("head");
    // The head is added before the body, and the body node is returned so callers can append page
    // content to it.
    return htmlHTML.AddPath("body");
    }

  public static void AddBasicStyle( this HTMLDocument htmlDocument)
    { 
    IHTMLNode htmlStyle  = htmlDocument.AddPath("html/head/style");
    // The text sets body font and size, scales h1 to h6 from 150% down to 100%, and colours
    // paragraphs.
    htmlStyle.Children.Add(  
      new HTMLElementText(@"body {
			            font-size: 90%;
			            font-family:Verdana, Geneva, Tahoma, Arial, Helvetica, sans-serif;
			        }
			        h1 { font-size: 150%; }
			        h2 { font-size: 140%; }
			        h3 { font-size: 130%; }
			        h4 { font-size: 120%; }
			        h5 { font-size: 110%; }
			        h6 { font-size: 100%; }
			        p {
			            color: darkslategrey;
			        }") );

    }
  }
