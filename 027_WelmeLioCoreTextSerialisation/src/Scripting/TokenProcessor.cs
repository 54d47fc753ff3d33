/*
 * Turns templates into text by letting an ITokenParser split the template into literal text and
 * token parts and an ITokenResolver supply a value for each token. Resolved values are written
 * with ToString and then passed through an optional post-processor. Unresolved tokens are replaced
 * with caller-supplied null text. The processor can also list the token names in a template
 * without resolving them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting.Parser;

namespace WelmeLio.Core.Text.Serialisation.Scripting
{
    public class TokenProcessor : ITokenProcessor
    {
        // Variables
        private readonly ITokenParser _tokenParser;
        private readonly ITokenResolver _tokenResolver;
        private Func<string, string> _postProcessor;
        // Constructors
        public TokenProcessor(ITokenResolver tokenResolver) : this(new TokenParserRegex(), tokenResolver)
        {
        }
        /// <summary>
        /// The one-argument constructor comes here with a new TokenParserRegex as the parser.
        /// </summary>
        public TokenProcessor(ITokenParser tokenParser, ITokenResolver tokenResolver)
        {
            _tokenParser = tokenParser;
            _tokenResolver = tokenResolver;
        }
        // Properties
        public ITokenParser Parser
        {
            get
            {
                return _tokenParser;
            }
        }
        public ITokenResolver Resolver
        {
            get
            {
                return _tokenResolver;
            }
        }
        /// <summary>
        /// Applied only to resolved token values, never to literal text or to strNullText; when it
        /// is null, values are written as ToString gives them.
        /// </summary>
        public Func<string, string> PostProcessor
        {
            get
            {
                return _postProcessor;
            }
            set
            {
                _postProcessor = value;
            }
        }
        // Methods
        public string ResolveStringToken(string strToken, string strNullText)
        {
            // strToken is a single token name, not a template. An unresolvable name and a null
            // value both give strNullText unchanged.
            object objValue = _tokenResolver.ResolveTokenValue(strToken);
            if (objValue == null)
            {
                return strNullText;
            }
            // postprocess data if required.
            string strData = objValue.ToString();
            return _postProcessor != null ? _postProcessor(strData) : strData;
        }
        public string ResolveStringTokens(string strExpression, string strNullText)
        {
            StringBuilder sbOutput = new StringBuilder();
            ResolveStringTokens(strExpression, strNullText, sbOutput);
            return sbOutput.ToString();
        }
        public void ResolveStringTokens(string strExpression, string strNullText, StringBuilder sbTarget)
        {
            // Parts are handled in the order the parser yields them, so literal text is copied
            // verbatim and token values appear where their tokens stood.
            foreach (ParsedPart partString in _tokenParser.GetStringParts(strExpression))
            {
                switch (partString.PartType)
                {
                    case ParsedPart.Type.Text:
                        sbTarget.Append(partString.Content);
                        break;
                    case ParsedPart.Type.Token:
                        object objValue = _tokenResolver.ResolveTokenValue(partString.Content);
                        // A null strNullText appends nothing, so unresolved tokens drop out of the
                        // output.
                        if (objValue == null)
                        {
                            sbTarget.Append(strNullText);
                        }
                        else
                        {
                            string strValue = objValue.ToString();
                            sbTarget.Append(_postProcessor != null ? _postProcessor(strValue) : strValue);
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Yields token names in template order without resolving them, and a name used twice is
        /// yielded twice. Parsing happens only as the caller enumerates.
        /// </summary>
        public IEnumerable<string> ExtractStringTokens(string strExpression)
        {
            foreach (ParsedPart partString in _tokenParser.GetStringParts(strExpression))
            {
                switch (partString.PartType)
                {
                    case ParsedPart.Type.Text:
                        // ignore
                        break;
                    case ParsedPart.Type.Token:
                        yield return partString.Content;
                        break;
                }
            }
        }
    }
}
