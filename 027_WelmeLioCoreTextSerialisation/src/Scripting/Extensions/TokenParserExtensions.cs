/*
 * Reduces the parts produced by a token parser to the token parts and yields only their content,
 * dropping the literal text between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;

namespace WelmeLio.Core.Text.Serialisation.Scripting.Extensions
{
	public static class TokenParserExtensions
	{
		public static IEnumerable<string> GetStringTokens(this ITokenParser tokenParser, string strExpression)
		{
			return tokenParser.GetStringParts(strExpression)
				.Where(part => (part.PartType == ParsedPart.Type.Token))
				.Select(part => part.Content);
		}
	}
}
