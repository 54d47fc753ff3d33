/*
 * Splits text on a field separator and a record separator, with newlines ending records when no
 * record separator is given. The constructors add at most two tokens to one MatchProcessor.
 * ProcessCells turns each match into cells in reading order, yielding a null after each record. No
 * wrapping is handled, so every separator splits.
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
    public class DelimitedSimpleProcessor : ICellParser
    {
        private readonly MatchProcessor<DelimitedTokenID> _matchProcessor;
        /// <summary>
        /// Set only in newline mode. The NewLine case is reached only then, since no other token
        /// carries that ID.
        /// </summary>
        private readonly NewLineAlternativeToken<DelimitedTokenID> _newLineToken;

        /// <summary>
        /// When the TokenSet flags its field separator as a newline, null is passed here, and the
        /// main constructor rejects it.
        /// </summary>
        public DelimitedSimpleProcessor(Details.TokenSet tokenSet)
            : this(tokenSet.RecordSeparateNewLine ? null : tokenSet.RecordSeparate
                    , tokenSet.FieldSeparateNewLine ? null : tokenSet.FieldSeparate)
        {
        }

        public DelimitedSimpleProcessor(string strFieldSeparator)
            : this(string.Empty, strFieldSeparator)
        {
        }

        public DelimitedSimpleProcessor(string strRecordSeparator, string strFieldSeparator)
        {
            // A field separator is required. The record separator may be empty, which selects
            // newline mode.
            if (string.IsNullOrEmpty(strFieldSeparator))
            {
                throw new ArgumentException("Minimum separators not supplied");
            }

            _matchProcessor = new MatchProcessor<DelimitedTokenID>();

            if (string.IsNullOrEmpty(strRecordSeparator))
            {
                // NewLine allowed as a record separator - this has some rules
                _newLineToken = new NewLineAlternativeToken<DelimitedTokenID>(DelimitedTokenID.NewLine);
                _matchProcessor.Tokens.Add(_newLineToken);
            }
            else
            {
                _matchProcessor.Tokens.Add(new StringToken<DelimitedTokenID>(DelimitedTokenID.RecordSeparate
                    , strRecordSeparator));
            }

            // All implementations must have a field separator
            _matchProcessor.Tokens.Add(new StringToken<DelimitedTokenID>(DelimitedTokenID.FieldSeparate
                                                                                , strFieldSeparator));
        }

        public IEnumerable<string> ProcessCells(TextReader textReader)
        {
            int intCellCount = 0;

            // Example with ',' in newline mode, taking each match's TextValue as the text before
            // its token: 'a,b\nc' yields 'a', 'b', null, 'c', then a final null from the end
            // check.
            foreach (var match in _matchProcessor.ProcessText(textReader))
            {
                // End of Parsing is always a Token
                if (match.IsEOS())
                {
                    if (!string.IsNullOrEmpty(match.TextValue))
                    {
                        yield return match.TextValue;

                        intCellCount++;
                    }
                }
                else
                {
                    switch (match.Token.ID)
                    {
                        case DelimitedTokenID.NewLine:
                            // When the newline token's Alternative flag is set, the newline does
                            // not end a record and nothing is returned.
                            if (_newLineToken.Alternative)
                            {
                                continue; // Section is not responsible
                            }

                            // Empty text before a record end is not returned. So 'a,' followed by
                            // a newline gives 'a' and null, and a blank line gives a lone null.
                            if (!string.IsNullOrEmpty(match.TextValue))
                            {
                                yield return match.TextValue;
                            }

                            yield return null;

                            intCellCount = 0; // Restart field position count

                            continue;

                        case DelimitedTokenID.RecordSeparate:
                            if (!string.IsNullOrEmpty(match.TextValue))
                            {
                                yield return match.TextValue;
                            }

                            yield return null;

                            intCellCount = 0; // Restart field position count

                            continue;

                        case DelimitedTokenID.FieldSeparate:
                            // Text before a field separator is returned even when empty, so ',,'
                            // yields two empty cells and then null.
                            yield return match.TextValue;

                            intCellCount++;
                            break;

                        default:
                            continue;
                    }
                }
            }
            // Adds the closing null for a last record that had no record break after it.
            if (intCellCount > 0)
            {
                yield return null;
            }
        }
    }
}
