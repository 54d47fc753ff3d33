/*
 * Turns a template string into a tree of blocks and renders it into a StringBuilder. The token
 * parser splits the source into text and token parts. Text parts become text blocks, and tokens
 * are matched against an instruction pattern: beginloop and if open nested containers, endloop and
 * endif step back to the parent, and other tokens become token blocks. The tree is rendered with
 * the TokenResolverBatch exposed as TokenSource, so resolvers must be added there before
 * ProcessPage is called.
 */
using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting.Resolver;
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace WelmeLio.Core.Text.Serialisation.Scripting.PageParser
{
	internal interface IBlockContainer
	{
		IBlockContainer Parent { get; }

		void Add(Block blockAdd);
	}

	public class PageProcessor
	{
		readonly ITokenParser _tokenParser;
		readonly TokenResolverBatch _tokenResolver;
		/// <summary>
		/// Splits an instruction such as "if count &gt;= 2" into tok "if", param "count", comp
		/// "&gt;=" and value "2"; a colon may also separate tok and param, as in "beginloop:items".
		/// </summary>
		readonly Regex _reInstrunction = new Regex(@"\s*(?<tok>[^\s:]+)[\s:]*(?<param>[^\s=\<\>]+)?\s*((?<comp>[=\<\>]+)\s*(?<value>[^\s]+))?",
												   RegexOptions.IgnoreCase | RegexOptions.Compiled);

		/// <summary>
		/// Only line breaks are stripped from text before a structural tag, so trailing spaces and
		/// tabs survive.
		/// </summary>
		readonly char[] _acTrimChars = new[] {
			'\n',
			'\r'
		};

		public PageProcessor(ITokenParser tokenParser)
		{
			_tokenResolver = new TokenResolverBatch();
			_tokenParser = tokenParser;
		}

		/// <summary>
		///     Special ClassBatchResolver that functions as a source for tokens as well as a mechanism to store additional Token
		///     Resolver classes.
		/// </summary>
		public TokenResolverBatch TokenSource { get { return _tokenResolver; } }

		public string ProcessPage(string strSource)
		{
			var sb = new StringBuilder();
			ProcessPage(strSource, sb);

			return sb.ToString();
		}

		public void ProcessPage(string strSource, StringBuilder sbOutput)
		{
			BuildPageTree(strSource)
				.Render(_tokenResolver, sbOutput);
		}

		private BlockContainer BuildPageTree(string strSource)
		{
			var blockRoot = new BlockDocument();

			// blockCurrent receives new blocks; blockText holds the latest text block added since
			// the last structural tag.
			IBlockContainer blockCurrent = blockRoot;
			BlockText blockText = null;

			foreach (ParsedPart parsedPart in _tokenParser.GetStringParts(strSource))
			{
				switch (parsedPart.PartType)
				{
					case ParsedPart.Type.Text:
						string strContent = parsedPart.Content;
						if (!String.IsNullOrEmpty(strContent))
						{
							blockText = new BlockText(blockCurrent, strContent);
							blockCurrent.Add(blockText);
						}
						break;

					case ParsedPart.Type.Token:
						Match m = _reInstrunction.Match(parsedPart.Content);

						// Tokens that contain no non-space, non-colon character fail the match and
						// produce no block.
						if (m.Success)
						{
							// start instruction (tag)
							// end instruction (tag)
							// condition
							string strToken = m.Groups["tok"].Value.ToLower();

							switch (strToken)
							{
								case "beginloop":
									string strParam = m.Groups["param"].Value;
									var blockLoop = new BlockLoop(blockCurrent, strParam, true);
									blockCurrent.Add(blockLoop);
									blockCurrent = blockLoop;
									ProcessLastTextBlock(ref blockText);
									break;

								case "if":
									string strVariable = m.Groups["param"].Value;
									string strComparison = m.Groups["comp"].Value;
									string strValue = m.Groups["value"].Value;

									var blockCondition = new BlockCondition(blockCurrent, strVariable, strComparison, strValue);
									blockCurrent.Add(blockCondition);
									blockCurrent = blockCondition;
									ProcessLastTextBlock(ref blockText);
									break;

								case "endloop":
								case "endif":
									// If the current container's Parent is null, the root is used.
									// The closing kind is not compared with the open block, so
									// endif also closes a loop.
									blockCurrent = blockCurrent.Parent ?? blockRoot;
									ProcessLastTextBlock(ref blockText);
									break;

								// Keeps the raw token content, including any parameter, for the
								// resolver at render time.
								default:
									blockCurrent.Add(new BlockToken(blockCurrent, parsedPart.Content));
									break;
							}
						}
						break;
				}
			}

			return blockRoot;
		}

		/// <summary>
		/// Trims trailing line breaks from the text just before a tag, so "Hello\r\n" followed by
		/// an if tag renders as "Hello". The reference is then cleared so a later tag doesn't trim
		/// the same text again.
		/// </summary>
		private void ProcessLastTextBlock(ref BlockText lastTextBlock)
		{
			if (lastTextBlock != null)
			{
				lastTextBlock.TrimEnd(_acTrimChars);
				lastTextBlock = null;
			}
		}
	}
}
