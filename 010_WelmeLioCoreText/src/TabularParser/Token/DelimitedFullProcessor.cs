/*
 * Splits text into cells for formats where records may be wrapped in open and close strings and
 * fields may be wrapped in their own opener and closer. The constructors turn each non-empty
 * string into a token on one MatchProcessor, with a newline token taking the record separator's
 * place when none is given. ProcessCells walks the matches, tracking the previous token and
 * whether it is inside a record, and switches which tokens are enabled as openers and closers are
 * met. Cells come out as strings in reading order, and a null marks the end of each record.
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
    public class DelimitedFullProcessor : ICellParser
    {
        /// <summary>
        /// The token list is shared by every ProcessCells call on this instance, and each call
        /// changes which tokens are enabled as it reads.
        /// </summary>
        private readonly MatchProcessor<DelimitedTokenID> _matchProcessor;
        /// <summary>
        /// Set only when no record separator string is given. The NewLine case in ProcessCells can
        /// arise only then, since this is the only token added with that ID, so the case never
        /// reads it as null.
        /// </summary>
        private readonly NewLineAlternativeToken<DelimitedTokenID> _newLineToken;

        /// <summary>
        /// When the TokenSet flags its record or field separator as a newline, null is passed
        /// instead. The record end then falls to the newline token, and no field separator token is
        /// added.
        /// </summary>
        public DelimitedFullProcessor(Details.TokenSet tokenSet)
            : this(tokenSet.RecordSeparateNewLine ? null : tokenSet.RecordSeparate
                , tokenSet.RecordOpen
                , tokenSet.RecordClose
                , tokenSet.FieldSeparateNewLine ? null : tokenSet.FieldSeparate
                , tokenSet.FieldOpen
                , tokenSet.FieldClose)
        {
        }

        /// <summary>
        /// Passing string.Empty as the record separator selects newline-ended records.
        /// </summary>
        public DelimitedFullProcessor(string strRecordOpen
                                        , string strRecordClose
                                        , string strFieldSeparator
                                        , string strFieldOpen
                                        , string strFieldClose)
            : this(string.Empty, strRecordOpen, strRecordClose, strFieldSeparator, strFieldOpen, strFieldClose)
        { 
        }

        /// <summary>
        /// Adds one token for each non-empty string. Empty or null open, close and field separator
        /// strings add nothing, and no combination is rejected here.
        /// </summary>
        public DelimitedFullProcessor(string strRecordSeparator
                                        , string strRecordOpen
                                        , string strRecordClose
                                        , string strFieldSeparator
                                        , string strFieldOpen
                                        , string strFieldClose)
        {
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

            if (!string.IsNullOrEmpty(strRecordOpen))
            {
                _matchProcessor.Tokens.Add(new StringToken<DelimitedTokenID>(DelimitedTokenID.RecordOpen
                    , strRecordOpen));
            }

            if (!string.IsNullOrEmpty(strRecordClose))
            {
                _matchProcessor.Tokens.Add(new StringToken<DelimitedTokenID>(DelimitedTokenID.RecordClose
                    , strRecordClose));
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
            // Starting as RecordSeparate makes the start of input behave as if a record had just
            // ended.
            DelimitedTokenID lastToken = DelimitedTokenID.RecordSeparate;

            // Records count as wrapped only when a RecordOpen string was supplied. Otherwise every
            // cell is taken as inside a record from the start, and newlines can end records.
            bool recordWrapped = _matchProcessor.Tokens.Contains(DelimitedTokenID.RecordOpen);

            bool inRecord = !recordWrapped;

            // Sets up for allowing FieldClose or RecordClose Tokens to be accepted or not
            _matchProcessor.Tokens.EnableOnly(false, DelimitedTokenID.FieldClose, DelimitedTokenID.RecordClose);

            foreach (var match in _matchProcessor.ProcessText(textReader))
            {
                // End of Parsing is always a Token
                if (match.IsEOS())
                {
                    // Leftover text is returned only after a field separator, or inside a record
                    // when the last token was not a field closer, whose text was already returned.
                    // Empty leftovers are dropped.
                    if (lastToken == DelimitedTokenID.FieldSeparate || (inRecord && lastToken != DelimitedTokenID.FieldClose)) // Trailing text not yet returned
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
                            // Newlines end records only when records are not wrapped and the
                            // newline token's Alternative flag is clear. Otherwise the match only
                            // updates lastToken.
                            if (!recordWrapped && !_newLineToken.Alternative)
                            {
                                // Record Completed
                                if (lastToken != DelimitedTokenID.FieldClose)
                                {
                                    yield return match.TextValue; // Most likely empty string - Whitespace handled as a field value
                                }

                                yield return null;

                                intCellCount = 0;
                            }
                            break;

                        // Inside a wrapped record, matching is limited to field openers, field
                        // separators and the record closer until RecordClose.
                        case DelimitedTokenID.RecordOpen:
                            inRecord = true;
                            // Setup match tokens for the record processing
                            // - allow only FieldOpen, Separator and RecordClose within the record
                            _matchProcessor.Tokens.EnableOnly(true, DelimitedTokenID.FieldOpen
                                                                    , DelimitedTokenID.FieldSeparate
                                                                    , DelimitedTokenID.RecordClose);
                            break;

                        case DelimitedTokenID.RecordSeparate:
                            // Example with ';' and ',' and no record wrapping: in 'a,b;', the
                            // comma returns 'a', then this case returns 'b' because lastToken is
                            // FieldSeparate, and then null. After a FieldClose the field's text
                            // was already returned and is not repeated.
                            if (lastToken == DelimitedTokenID.FieldSeparate || (inRecord && lastToken != DelimitedTokenID.FieldClose))
                            {
                                yield return match.TextValue;
                            }

                            yield return null;

                            intCellCount = 0;
                            break;

                        case DelimitedTokenID.RecordClose:
                            inRecord = false;
                            // A field closed just before the record closer has already been
                            // returned, so the pending text is yielded only otherwise. The record
                            // always ends with null.
                            if (lastToken != DelimitedTokenID.FieldClose)
                            {
                                yield return match.TextValue;
                            }

                            yield return null;

                            intCellCount = 0;

                            // Between records, only RecordOpen, RecordSeparate and NewLine stay
                            // enabled.
                            _matchProcessor.Tokens.EnableOnly(true, DelimitedTokenID.RecordOpen
                                                                    , DelimitedTokenID.RecordSeparate
                                                                    , DelimitedTokenID.NewLine);
                            break;

                        case DelimitedTokenID.FieldOpen:
                            // Openers outside a record are ignored. Inside one, only FieldClose is
                            // enabled, so separators within the wrapped text are not split on.
                            if (inRecord)
                            {
                                _matchProcessor.Tokens.EnableOnly(true, DelimitedTokenID.FieldClose);
                            }
                            break;

                        case DelimitedTokenID.FieldSeparate:
                            if (inRecord)
                            {
                                // After a closed field, the separator only moves on, and any text
                                // between the closer and the separator is not returned. Example
                                // with '"' wrappers: '"a",b' returns 'a' at the closer, nothing
                                // here, then 'b' at the end.
                                if (lastToken != DelimitedTokenID.FieldClose)
                                {
                                    yield return match.TextValue;
                                    intCellCount++;
                                }
                            }
                            break;

                        case DelimitedTokenID.FieldClose:
                            if (inRecord)
                            {
                                // Returns the wrapped text even when empty, counts it, and
                                // disables FieldClose again until the next opener.
                                yield return match.TextValue;
                                intCellCount++;

                                _matchProcessor.Tokens.EnableOnly(false, DelimitedTokenID.FieldClose);
                            }
                            break;
                    }

                    // Every non-end match becomes lastToken, even one a case ignored. The checks
                    // above use it so a closed field is not returned twice.
                    lastToken = match.Token.ID;
                }
            }

            // Closes a last record that had no record break after it, so the caller still sees a
            // final null. intCellCount is reset at each record end, so no extra null follows a
            // completed record.
            if (intCellCount > 0)
            {
                yield return null;
            }
        }
    }
}
