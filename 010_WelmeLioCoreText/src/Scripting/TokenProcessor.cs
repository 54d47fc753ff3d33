using System;
using System.Collections.Generic;
using System.Text;
using WelmeLio.Core.Text.Scripting.Interfaces;
using WelmeLio.Core.Text.Scripting.Parser;

namespace WelmeLio.Core.Text.Scripting
{
	/// <summary>
	///		A token processor takes strings containing one or more tokens embedded in them
	///		and extract the culprit tokens and replaces them they're correct string based 
	///		value.
	///	</summary>
	///
	///	<example>
	///		A simple example would be "{hello}, {world}!" would have the tokens {hello} and 
	///		{world} replace with their corresponding strings.
	///	</example>
	///
	///	<remarks>
	///		The class is Abstract to the extent of how it determines what is a token and how
	///		those represent strong values. Thus implements the mechanism but forces an
	///		implementation of how it is used.
	///	</remarks>

	public class TokenProcessor : ITokenProcessor
	{
		private readonly ITokenParser _tokenParser;

		private readonly ITokenResolver _tokenResolver;

		private Func<string, string> _postProcessor;

		/// <summary>
		/// Uses the regex token parser by default.
		/// </summary>
		public TokenProcessor(ITokenResolver tokenResolver)
			: this(new TokenParserRegex(), tokenResolver)
		{
		}

		public TokenProcessor(ITokenParser tokenParser, ITokenResolver tokenResolver)
		{
			_tokenParser = tokenParser;
			_tokenResolver = tokenResolver;
		}

		#region Properties

		public ITokenParser Parser => _tokenParser;

		public ITokenResolver Resolver => _tokenResolver;

		public Func<string, string> PostProcessor
		{
			get => _postProcessor;
			set => _postProcessor = value;
		}

		#endregion

		/// <summary>
		/// A null resolved value yields the null text as given, without passing it through the
		/// post-processor.
		/// </summary>
		public string ResolveStringToken(string strToken, string strNullText)
		{
			object objResult = _tokenResolver.ResolveTokenValue(strToken);
			if (objResult == null)
			{
				return strNullText;
			}

			string strResult = objResult.ToString();
			if (PostProcessor != null)
			{
				return PostProcessor(strResult);
			}
			return strResult;
		}

		public string ResolveStringTokens(string strExpression, string strNullText)
		{
			var sbResult = new StringBuilder();
			ResolveStringTokens(strExpression, strNullText, sbResult);
			return sbResult.ToString();
		}

		/// <summary>
		/// Appends to the target rather than clearing it, so several expressions can share one
		/// buffer.
		/// </summary>
		public void ResolveStringTokens(string strExpression, string strNullText, StringBuilder sbTarget)
		{
			foreach (var parsedPart in _tokenParser.GetStringParts(strExpression))
			{
				switch (parsedPart.PartType)
				{
					case ParsedPart.Type.Text:
						sbTarget.Append(parsedPart.Content);
						break;
					case ParsedPart.Type.Token:
						object objResult = _tokenResolver.ResolveTokenValue(parsedPart.Content);
						if (objResult == null)
						{
							sbTarget.Append(strNullText);
						}
						else
						{
							string strResult = objResult.ToString();
							// The post-processor applies only to resolved token values, never to
							// literal text or the null text.
							sbTarget.Append(PostProcessor == null ? strResult : PostProcessor(strResult));
						}
						break;
				}
			}
		}

		/// <summary>
		/// Lazy; the parser runs only as the result is enumerated, and each enumeration parses
		/// again.
		/// </summary>
		public IEnumerable<string> ExtractStringTokens(string strExpression)
		{
			foreach (var parsedPart in _tokenParser.GetStringParts(strExpression))
			{
				switch (parsedPart.PartType)
				{
					case ParsedPart.Type.Token:
						yield return parsedPart.Content;
						break;
				}
			}
		}
	}
}
