/*
 * Adds a string extension that reformats markup by running an XMLParser into an XMLFormatter that
 * writes into a StringBuilder.
 */
using System.IO;
using System.Text;
using WelmeLio.Core.WEB.Markup.XML.Formatting;
using WelmeLio.Core.WEB.Markup.XML.Interface;
using WelmeLio.Core.WEB.Markup.XML.Parsing;

namespace WelmeLio.Core.WEB.Markup.XML.Helper
{
	/// <summary>
	/// Common and helper methods for XML usage.
	/// </summary>
	public static class XMLOutput
	{
		public static string XMLFormat(this string xmlSource)
		{
			var parser = new XMLParser();
			IXMLProcessor stackTarget;
			var target = new StringBuilder();
			
			stackTarget = new XMLFormatter();
			using (var textReader = new StringReader(xmlSource))
			using (var stringWriter = new StringWriter(target))
			{
				((XMLFormatter)stackTarget).SetTarget(stringWriter);
				// The running check always returns true, so the whole source is processed.
				parser.ProcessSource(
					textReader, 
					stackTarget,
					() => true
				);
			}
			return target.ToString();
		}
	}
}
