/*
 * Scans plain text for web addresses with one regular expression and lazily yields each matched
 * URL in source order, duplicates included.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace WelmeLio.Core.WEB.Markup.HTML.Extraction.Resource
{
	public class TextLinkProcessor
	{
		private readonly Regex _reAnchor;

		public TextLinkProcessor()
		{
			_reAnchor = new Regex(@"(?<url>(https?://|www.)[0-9a-z:#%&\./\?\+=_\-]*)",
				RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.ExplicitCapture);
		}

		public IEnumerable<string> ParseSource(string strSource)
		{
			string strURL;
			int intLink = 0;
			MatchCollection mcURLList = _reAnchor.Matches(strSource);

			while (intLink < mcURLList.Count)
			{
				strURL = mcURLList[intLink].Groups["url"].Value;
				yield return strURL;
				intLink++;
			}
		}
	}
}
