/*
 * Turns a template string into rendered text. A BlockCompiler builds a block tree from the
 * template using the supplied token parser. The tree's BeginRender, Render and EndRender steps
 * then run in that order, writing to one output buffer. A single TokenResolverBatch is created
 * with the processor and shared by every call, so callers add sources through TokenSource before
 * processing a page.
 */
using System.Text;
using WelmeLio.Core.Text.Scripting.PageParser;
using WelmeLio.Core.Text.Scripting.Interfaces;
using WelmeLio.Core.Text.Scripting.Resolver;

namespace WelmeLio.Core.Text.Scripting
{
	/// <summary>
	///		This class parsers a page of tokenised text looking for more complex block
	///		directives e.g. "~foreach~"
	///	</summary>

	public class PageProcessor
	{
		private readonly ITokenParser _tokenParser;

		private readonly bool _removeBlockPlural;

		private readonly TokenResolverBatch _tokenResolver;

		public PageProcessor(ITokenParser tokenParser, bool removeBlockPlural = true)
		{
			_tokenParser = tokenParser;
			_removeBlockPlural = removeBlockPlural;

			_tokenResolver = new TokenResolverBatch();
		}

		#region Properties

		public bool RemoveBlockPlural => _removeBlockPlural;

		public TokenResolverBatch TokenSource => _tokenResolver;

		#endregion

		#region Operational methods

		public string ProcessPage(string strTemplate)
		{
			var sbOutput = new StringBuilder();
			ProcessPage(strTemplate, sbOutput);
			return sbOutput.ToString();
		}

		public void ProcessPage(string strTemplate, StringBuilder sbOutput)
		{
			// A new compiler is made on each call, so no parse state carries over from one page to
			// the next.
			var blockCompiler = new BlockCompiler(_tokenParser, _removeBlockPlural);
			var Block = blockCompiler.BuildPageTree(strTemplate);
			Block.BeginRender(_tokenResolver, sbOutput);
			Block.Render(_tokenResolver, sbOutput);
			Block.EndRender(_tokenResolver, sbOutput);
		}

		/// <summary>
		/// This overload takes an already built document and skips compilation; it uses the same
		/// three-step render order.
		/// </summary>
		public void ProcessPage(BlockDocument bcProcess, StringBuilder sbOutput)
		{
			bcProcess.BeginRender(_tokenResolver, sbOutput);
			bcProcess.Render(_tokenResolver, sbOutput);
			bcProcess.EndRender(_tokenResolver, sbOutput);
		}

		#endregion
	}
}
