/*
 * Splits text into cells where a field may be wrapped in opener and closer strings so separators
 * inside it are not split on. Records end at a record separator or, when none is given, at a
 * newline. The constructors register the non-empty strings as tokens on one MatchProcessor.
 * ProcessCells enables FieldClose only between an opener and its closer, tracks the previous token
 * so a wrapped field is not returned twice, and yields a null after each record.
 */
using WelmeLio.Core.Text.TabularParser.Details;
using WelmeLio.Core.Text.TabularParser.Interface;
using WelmeLio.Core.Text.TokenParser;
using WelmeLio.Core.Text.TokenParser.Tokens;
using System;
using System.Collections.Generic;
using System.IO;

namespace WelmeLio.Core.Text.TabularParser.Token
{
    public class DelimitedWrappedProcessor : ICellParser
    {
        private readonly MatchProcessor<DelimitedTokenID> _matchProcessor;
        /// <summary>
        /// Set only when no record separator is given, which is the only case where a NewLine match
        /// can occur.
        /// </summary>
        private readonly NewLineAlternativeToken<DelimitedTokenID> _newLineToken;

        /// <summary>
        /// Separators that the TokenSet flags as newlines are passed as null. A null field
        /// separator is still accepted when both wrap strings are present.
        /// </summary>
        public DelimitedWrappedProcessor(Details.TokenSet tokenSet)
            : this(tokenSet.RecordSeparateNewLine ? null : tokenSet.RecordSeparate
                    , tokenSet.FieldSeparateNewLine ? null : tokenSet.FieldSeparate
                    , tokenSet.FieldOpen
                    , tokenSet.FieldClose)
        {
        }

        public DelimitedWrappedProcessor(string strFieldSeparator
                                        , string strFieldOpen
                                        , string strFieldClose)
            : this(string.Empty, strFieldSeparator, strFieldOpen, strFieldClose)
        { 
        }

        public DelimitedWrappedProcessor(string strRecordSeparator
                                        , string strFieldSeparator
                                        , string strFieldOpen
                                        , string strFieldClose)
        {
            // Check for values to prevent all text from being need for processing
            if (string.IsNullOrEmpty(strFieldOpen) || string.IsNullOrEmpty(strFieldClose))
            {
                // Throws only when the field separator is missing and a wrap string is also
                // missing. With both opener and closer given, the field separator may be omitted.
                if (string.IsNullOrEmpty(strFieldSeparator))
                {
                    throw new ArgumentException("Minimum separators not supplied");
                }
            }

            _matchProcessor = new MatchProcessor<DelimitedTokenID>();

            if (string.IsNullOrEmpty(strRecordSeparator))
            {
                _newLineToken = new NewLineAlternativeToken<DelimitedTokenID>(DelimitedTokenID.NewLine);
                _matchProcessor.Tokens.Add(_newLineToken);
            }
            else
            {
                _matchProcessor.Tokens.Add(new StringToken<DelimitedTokenID>(DelimitedTokenID.RecordSeparate
                    , strRecordSeparator));
            }

            if (!string.IsNullOrEmpty(strFieldSeparator))
            {
                _matchProcessor.Tokens.Add(new StringToken<DelimitedTokenID>(DelimitedTokenID.FieldSeparate
                    , strFieldSeparator));
            }

            if (!string.IsNullOrEmpty(strFieldOpen))
            {
                _matchProcessor.Tokens.Add(new StringToken<DelimitedTokenID>(DelimitedTokenID.FieldOpen
                    , strFieldOpen));
            }

            if (!string.IsNullOrEmpty(strFieldClose))
            {
                _matchProcessor.Tokens.Add(new StringToken<DelimitedTokenID>(DelimitedTokenID.FieldClose
                    , strFieldClose));
            }
        }

        public IEnumerable<string> ProcessCells(TextReader textReader)
        {
            int intCellCount = 0;
            // Starting as RecordSeparate makes the input begin as if after a record break.
            DelimitedTokenID lastToken = DelimitedTokenID.RecordSeparate;

            // Sets up so FieldClose will not be accepted
            _matchProcessor.Tokens.EnableOnly(false, DelimitedTokenID.FieldClose);

            foreach (var match in _matchProcessor.ProcessText(textReader))
            {
                // End of Parsing is always a Token
                if (match.IsEOS())
                {
                    // Text after a closed field is dropped, and so is text after an opener with no
                    // closer. Otherwise non-empty leftover text becomes the last cell.
                    if (lastToken != DelimitedTokenID.FieldClose && lastToken != DelimitedTokenID.FieldOpen) // Pending unwrapped value
                    {
                        if (!string.IsNullOrEmpty(match.TextValue))
                        {
                            yield return match.TextValue;

                            intCellCount++;
                        }
                    }
                }
                else
                {
                    switch (match.Token.ID)
                    {
                        case DelimitedTokenID.NewLine:
                            // With the Alternative flag set, the newline is skipped, though it
                            // still becomes lastToken.
                            if (!_newLineToken.Alternative)
                            {
                                if (lastToken != DelimitedTokenID.FieldClose)
                                {
                                    yield return match.TextValue; // Most likely empty string - Whitespace handled as a field value
                                }

                                yield return null;

                                intCellCount = 0;
                            }
                            break;

                        case DelimitedTokenID.RecordSeparate:
                            // A closed field was already returned, so only unwrapped text is
                            // yielded before the record's null. That text is yielded even when
                            // empty, unlike at the end of input.
                            if (lastToken != DelimitedTokenID.FieldClose)
                            {
                                yield return match.TextValue;
                            }

                            yield return null;

                            intCellCount = 0;
                            break;

                        case DelimitedTokenID.FieldSeparate:
                            // Example with ',' and '"' wrappers: '"x,y",z' returns 'x,y' at the
                            // closer, nothing at this comma since lastToken is FieldClose, and 'z'
                            // at the end.
                            if (lastToken != DelimitedTokenID.FieldClose)
                            {
                                yield return match.TextValue;
                                intCellCount++;
                            }
                            break;

                        case DelimitedTokenID.FieldOpen:
                            // Text before an opener is not returned. Only FieldClose is matched
                            // until the closer, so separators inside stay in the field text.
                            _matchProcessor.Tokens.EnableOnly(true, DelimitedTokenID.FieldClose);
                            break;

                        case DelimitedTokenID.FieldClose:
                            // The wrapped text is returned even when empty. FieldClose is disabled
                            // again so a closer string outside a wrap is not matched.
                            yield return match.TextValue;
                            intCellCount++;

                            _matchProcessor.Tokens.EnableOnly(false, DelimitedTokenID.FieldClose);
                            break;
                    }
                    
                    lastToken = match.Token.ID;
                }
            }

            // Emits the final record's null when cells came after the last record break.
            if (intCellCount > 0)
            {
                yield return null;
            }
        }
    }
}
