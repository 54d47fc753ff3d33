using System;

namespace WelmeLio.Core.WEB.Parser
{
	/// <summary>
	/// Receives the parts of a page in order as ParseHTML.ProcessPageToTarget scans it.
	/// </summary>
	public interface IParseHTMLTarget
	{
		void OnBeginParse(ParseHTML parser);
		void OnEnterTag(ParseHTML parser, ParseHTML.TagOpen tagOpen);
		void OnInnerText(ParseHTML parser, String strText);
		void OnExitTag(ParseHTML parser, ParseHTML.TagClose tagClose);
		void OnEndParse(ParseHTML parser);
	}
}
