using WelmeLio.Core.TextTable.Shared;
using WelmeLio.Core.TextTable.TableReader.TabularParser.Direct;
using WelmeLio.Core.TextTable.TableReader.TabularParser.Interface;

namespace WelmeLio.Core.TextTable.TableReader.TabularParser.Helper
{
    /// <summary>
    /// Picks the cell parser that fits a delimiter set: one cell per line without a separator,
    /// escape handling when an escape character is set, quote handling when a field open is set.
    /// </summary>
    public static class CellParserFactory
    {
        public static ICellParser FromTokenSet(DelimeterSet tokenSet)
        {
            return FromTokenSet(tokenSet, 131072);
        }

        public static ICellParser FromTokenSet(DelimeterSet tokenSet, int maxCellSize)
        {
            if (!DelimeterSet.IsMinimum(tokenSet))
                return new CellParserLine(maxCellSize);

            // The parsers copy the set, so a close left unset here takes the open character.
            var tokens = new DelimeterSet(tokenSet);
            if (tokens.FieldOpen != '\0' && tokens.FieldClose == '\0')
                tokens.FieldClose = tokens.FieldOpen;

            if (DelimeterSet.HasEscape(tokens))
            {
                if (DelimeterSet.HasOpenClose(tokens))
                    return new CellParserSeperatorEscapeWrapped(tokens, maxCellSize);
                return new CellParserSeperatorEscape(tokens, maxCellSize);
            }

            if (DelimeterSet.HasOpenClose(tokens))
                return new CellParserSeparatorWrappedRes(tokens, maxCellSize);

            return new CellParserSeparator(tokens, maxCellSize);
        }
    }
}
