/*
 * Turns template source into a tree of blocks. The token parser splits the source into text and
 * token parts, and text becomes BlockText. Tokens are matched against an instruction pattern.
 * Loop, repeat and if instructions become containers that stay current until their matching end
 * token, and any other instruction becomes a BlockToken leaf. A window of the last three blocks is
 * used to drop the line break and indentation around container tags. Mismatched or unclosed blocks
 * raise FormatException.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;

namespace WelmeLio.Core.Text.Serialisation.Scripting.PageParser
{
	public class BlockCompiler
	{
		private readonly ITokenParser   _tokenParser             = null;
		/// <summary>
		/// Passed to each loop and repeat block created here.
		/// </summary>
		private readonly bool           _removeBlockPlural       = true;
		
		public BlockCompiler (ITokenParser tokenParser, bool removeBlockPlural)
		{
			_tokenParser             = tokenParser;
			_removeBlockPlural       = removeBlockPlural;
		}

		#region Properties

		public bool RemoveBlockPlural
		{
			get { return _removeBlockPlural; }
		}
		
		#endregion
		
		#region Public Methods

		public BlockDocument BuildPageTree (string strSource)
		{
			BlockDocument	outDoc             = new BlockDocument();
			IBlockContainer	currentContainer   = outDoc;
			Block           curBlock           = null;

			// Holds up to the three most recent blocks created or re-entered, for the whitespace
			// clean-up.
			var lastBlocks = new LinkedList<Block>();

			foreach (var part in _tokenParser.GetStringParts(strSource))
			{
				curBlock = null;

				switch (part.PartType)
				{
				case ParsedPart.Type.Text:
					var strText = part.Content;
					
					// Empty text parts add no block.
					if (!string.IsNullOrEmpty(strText))
					{
						curBlock = new BlockText(currentContainer, strText);
						currentContainer.Add(curBlock);
					}
					break;
				case ParsedPart.Type.Token:
					// Token content that does not match the instruction pattern, such as only
					// whitespace, produces no block at all.
					var mInstruction = _reInstrunction.Match(part.Content);

					if (mInstruction.Success)
					{
						// Instruction names are compared after lowering; for "if x == 1" param is
						// "x", comp "==" and value "1", and for "beginloop:Items" param is
						// "Items".
						var strToken = mInstruction.Groups["tok"].Value.ToLower();

						switch (strToken)
						{
						case "beginloop":
							var strBeginEnumProperty = mInstruction.Groups["param"].Value;

							curBlock = new BlockLoop(currentContainer, strBeginEnumProperty, _removeBlockPlural);
							currentContainer.Add(curBlock);
							// Later parts attach inside this loop until its endloop.
							currentContainer = curBlock as IBlockContainer;
							break;
						case "repeat":
							var strEnumProperty = mInstruction.Groups["param"].Value;

							curBlock = new BlockRepeat(currentContainer, strEnumProperty, _removeBlockPlural);
							currentContainer.Add(curBlock);
							currentContainer = curBlock as IBlockContainer;
							break;
						case "if":
							var strConditionProperty  = mInstruction.Groups["param"].Value;
							var strComparison         = mInstruction.Groups["comp"].Value;
							var strValue              = mInstruction.Groups["value"].Value;

							// With no operator or value, the condition is tested as a plain
							// boolean at render time.
							curBlock = new BlockCondition(currentContainer, strConditionProperty, strComparison, strValue);
							currentContainer.Add(curBlock);
							currentContainer = curBlock as IBlockContainer;
							break;
						case "endloop":
						case "endrepeat":
						case "endif":
							// At document level this is a BlockDocument, which IsMatchingClose
							// rejects.
							var blockExit = currentContainer as BlockContainer;
							if (!IsMatchingClose(strToken, blockExit))
							{
								throw new FormatException ("Template close '" + strToken + "' does not match the open block.");
							}

							// Falls back to the document when Parent is null. The re-entered
							// parent becomes curBlock, so whitespace after a closing tag is
							// trimmed too.
							currentContainer = blockExit.Parent ?? outDoc;
							curBlock         = currentContainer as Block;
							break;
						default:
							// The full token content, not the parsed tok group, is kept as the
							// token name.
							curBlock = new BlockToken(currentContainer, part.Content);
							currentContainer.Add(curBlock);
							break;
						}
					}
					break;
				}

				//store previous 3 blocks (prior plus current)
				if (curBlock != null)
				{
					lastBlocks.AddLast(curBlock);
					// Keeps at most three entries, dropping the oldest first.
					if (lastBlocks.Count > 3)
					{
						lastBlocks.RemoveFirst();
					}
					CleanContainerSpace(lastBlocks);
				}
			}

			// After the last part, the line-end whitespace before a final container is removed.
			CleanContainerEndSpace(lastBlocks);
			
			// Any loop, repeat or if left open means the template is malformed.
			if (currentContainer != outDoc)
			{
				throw new FormatException("Template block was not closed: " + currentContainer.GetType().Name + ".");
			}
			
			return outDoc;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// tok is the instruction name, param an optional property path, and comp and value an
		/// optional comparison; a colon or spaces may separate tok from param.
		/// </summary>
		private static readonly Regex _reInstrunction = new Regex(@"\s*(?<tok>[^\s:]+)[\s:]*(?<param>[^\s=<>!]+)?\s*((?<comp>[!=<>]+)\s*(?<value>[^\s]+))?", RegexOptions.IgnoreCase | RegexOptions.Compiled);
		
		/// <summary>
		/// Each closer must match the type of the innermost open container, so "endif" while a loop
		/// is innermost throws.
		/// </summary>
		private static bool IsMatchingClose(string strToken, BlockContainer blockExit)
		{
			// Structural closers must pair with the nearest open block.
			if (blockExit == null)
			{
				return false;
			}

			switch (strToken)
			{
			case "endloop":   return blockExit is BlockLoop;
			case "endrepeat": return blockExit is BlockRepeat;
			case "endif":     return blockExit is BlockCondition;
			default:          return false;
			}
		}

		/// <summary>
		/// Matches a line break followed only by spaces or tabs at the end of text; the
		/// start-of-line pattern matches the same at the very beginning.
		/// </summary>
		private static readonly Regex _regexEndOfLine  = new Regex(@"(?:\r\n|\n|\r)[^\S\r\n]*$", RegexOptions.Compiled);
		private static readonly Regex _regexStartOfLine  = new Regex(@"^(?:\r\n|\n|\r)[^\S\r\n]*", RegexOptions.Compiled);
		
		//if last three are text, container, text then move whitespace at start of line into textblock
		private void CleanContainerSpace (LinkedList<Block> blockTail)
		{
			if (blockTail.Count > 2)
			{
				var nodeFirst = blockTail.First;
				var nodeSecond = nodeFirst.Next;
				var nodeThird = nodeSecond.Next;

				if ((nodeFirst.Value is BlockText) &&
					(nodeSecond.Value is BlockContainer) &&
					(nodeThird.Value is BlockText))
				{
					var blockNext = nodeThird.Value as BlockText;
					var strValue  = _regexStartOfLine.Replace(blockNext.Text, string.Empty);
					// Both sides are trimmed only when the following text begins with a line
					// break; e.g. "a\n  " + tag + "\n  b" becomes "a" and "b".
					if (strValue.Length < blockNext.Text.Length)  //found whitespace at start of line
					{
						blockNext.Text = strValue;
						var blockThis = nodeFirst.Value as BlockText;
						blockThis.Text = _regexEndOfLine.Replace(blockThis.Text, string.Empty);
					}
				}
			}
		}

		//if last two are container then text then strip whitespace at end of line in text block
		private void CleanContainerEndSpace(LinkedList<Block> blockTail)
		{
			// Needs at least two blocks; only the text immediately before the final container is
			// trimmed.
			if (blockTail.Count > 1)
			{
				var nodeLast = blockTail.Last;
				var nodePrev = nodeLast.Previous;
				
				if ((nodeLast.Value is BlockContainer) &&
				    (nodePrev.Value is BlockText))
				{
					var blockText = nodePrev.Value as BlockText;
					blockText.Text = _regexEndOfLine.Replace(blockText.Text, string.Empty);
				}
			}
		}

		#endregion
	}
}
