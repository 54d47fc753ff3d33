using System.Collections.Generic;
using WelmeLio.Core.Text.Scripting.Extensions;
using WelmeLio.Core.Text.Scripting.PageParser;
using WelmeLio.Core.Text.Scripting.Interfaces;
using WelmeLio.Core.Text.Scripting.Resolver;

namespace WelmeLio.Core.Text.Scripting
{
	/// <summary>
	///		This class parsers a page of tokenised text looking for more complex block
	///		directives e.g. "~foreach~", then renders the resulting syntax tree to the 
	///		supplied output buffer.
	///
	///		This operates differently on three different levels
	///
	///		1 Non-repeating blocks
	///		
	///		- Nodes that are not under a reapting block will be render once during
	///		"Finalise". This allows short circuiting it here, but does not save much
	///
	///		2 Nodes under one or multiple repeating blocks
	///
	///		- These are rendered each time "ProcessNext" is called and at the end
	///		of each contained loop. 
	///
	///	Note - this is deprecated, the new interfaces are the better way
	///	</summary>

	public class PageProcessorRepeat
	{
		#region Legacy support

		/// <summary>
		/// Pairs one slice of the page tree with the output buffer it renders into.
		/// </summary>
		private class Entry
		{
			public BlockDocument BlockRoot;

			public PageCompiler.OutputBlock Output;
		}

		#endregion

		#region Private data

		private readonly ITokenParser _tokenParser;

		private readonly IOutputCompiler _outputCompiler;

		private readonly bool _removeBlockPlural;

		/// <summary>
		/// Set once static slices have been written, so they are emitted a single time across all
		/// ProcessNext and Finalise calls.
		/// </summary>
		private bool _staticRendered;

		private readonly List<Entry> _documentList = new List<Entry>();

		private readonly TokenResolverBatch _tokenResolver;

		#endregion

		public PageProcessorRepeat(
			ITokenParser tokenParser,
			IOutputCompiler outputCompiler,
			bool removeBlockPlural = true)
		{
			_tokenParser = tokenParser;
			_outputCompiler = outputCompiler;
			_removeBlockPlural = removeBlockPlural;

			_tokenResolver = new TokenResolverBatch();
		}

		#region Properties

		public bool RemoveBlockPlural => _removeBlockPlural;

		public TokenResolverBatch TokenSource => _tokenResolver;

		#endregion

		#region Operational methods

		/// <summary>
		/// Splits the top-level blocks into documents: each repeating block gets a document of its
		/// own, and runs of consecutive non-repeating blocks share one. For example, text, foreach,
		/// text, text gives three documents.
		/// </summary>
		public void Initialise(string strTemplate)
		{
			var blockCompiler = new BlockCompiler(_tokenParser, _removeBlockPlural);
			BlockDocument BlockRoot = null;
			_documentList.Clear();
			_staticRendered = false;
			// Output compiler is reset before CreateOutput is called for the new documents.
			_outputCompiler.Initialise();

			var blocks = blockCompiler.BuildPageTree(strTemplate);
			foreach(var block in blocks.Children())
			{
				if (block.IsRepeat())
				{
					// Closes the current run so the repeating block does not join preceding static
					// blocks.
					BlockRoot = null;
				}
				if (BlockRoot == null)
				{
					BlockRoot = new BlockDocument();
					var Output = _outputCompiler.CreateOutput(BlockRoot);
					_documentList.Add(
						new Entry
							{
								BlockRoot = BlockRoot,
								Output = Output
							});
				}
				BlockRoot.Add(block);
				if(block.IsRepeat())
				{
					// Forces a new document after a repeating block so following static blocks
					// stay separate.
					BlockRoot = null;
				}
			}

			foreach(var entry in _documentList)
			{
				entry.BlockRoot.BeginRender(_tokenResolver, entry.Output.TextBuffer);
			}
		}

		public void ProcessNext()
		{
			// On the first call every document renders; afterwards only repeating ones do, so
			// static text is not duplicated.
			bool bFirstRun = !_staticRendered;

			// Output after every process block if not only the first iteration
			// Or a repeating block
			// Here to facilitate not rendering every static part twice
			
			foreach(var entry in _documentList)
			{
				if (bFirstRun || entry.BlockRoot.IsRepeat)
				{
					entry.BlockRoot.Render(_tokenResolver, entry.Output.TextBuffer);
					entry.Output.Flush();
				}
			}
			_staticRendered = true;
		}

		public void Finalise(bool bSuccessful)
		{
			// If ProcessNext was never called, static documents still render once here; repeating
			// ones are skipped, since they had no iteration.
			if (!_staticRendered)
			{
				foreach (var entry in _documentList)
				{
					if (!entry.BlockRoot.IsRepeat)
					{
						entry.BlockRoot.Render(_tokenResolver, entry.Output.TextBuffer);
						entry.Output.Flush();
					}
				}
				_staticRendered = true;
			}

			foreach(var entry in _documentList)
			{
				entry.BlockRoot.EndRender(_tokenResolver, entry.Output.TextBuffer);
			}

			// Called after every EndRender so the compiler sees complete buffers.
			_outputCompiler.Finalise(bSuccessful);
		}

		#endregion
	}
}
