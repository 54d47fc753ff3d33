namespace WelmeLio.Core.Text.Format.Shared
{
	using System.IO;
	using WelmeLio.Core.WEB.Markup.HTML.Formatting;
	using WelmeLio.Core.WEB.Markup.HTML.Parsing;
	using WelmeLio.Core.Text.Format.MarkDown.Formatting;
	using WelmeLio.Core.Text.Format.MarkDown.Parsing;

	// one-shot helpers bridging markdown and html through the shared outlet.
	public static class MarkDownMarkup
	{
		// convert html to its corresponding markdown text.
		public static string ToMarkDown(string source)
		{
			HTMLParser parser = new HTMLParser();
			HtmlMarkDownProcessor processor = new HtmlMarkDownProcessor();
			StringWriter writer = new StringWriter();
			MarkDownFormatter formatter = new MarkDownFormatter(writer);

			// null is treated as an empty document.
			parser.ProcessSource(source ?? string.Empty, processor);
			// the processor only collects tokens during the parse; the formatter writes them once
			// the whole source is read.
			formatter.Format(processor.Tokens);

			return writer.ToString();
		}

		// convert markdown to html text; raw html is re-parsed into the output.
		public static string ToHtml(string source)
		{
			return Compile(source, true);
		}

		// normalize markdown by converting it to html and back.
		public static string Convert(string source)
		{
			// the result is markdown as the formatter writes it, not the input's spelling.
			return ToMarkDown(ToHtml(source));
		}

		// markdown in to HTML text out. parseHtml decides whether
		// embedded html re-parses into real html (round trips) or stays escaped as literal text.
		private static string Compile(string source, bool parseHtml)
		{
			MarkDownParser parser = new MarkDownParser();
			StringWriter writer = new StringWriter();
			HTMLCompiler compiler = new HTMLCompiler(writer);

			// token ids are off, so the compiled html carries no md- id attributes.
			parser.ProcessSource(source ?? string.Empty, new MarkDownHtmlProcessor(compiler, false, parseHtml));

			return writer.ToString();
		}
	}
}
