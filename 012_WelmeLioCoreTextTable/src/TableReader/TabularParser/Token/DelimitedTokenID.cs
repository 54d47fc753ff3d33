/*
 * Lists delimited-text token kinds: newline, and separate, open and close for fields and records.
 */
namespace WelmeLio.Core.TextTable.TableReader.TabularParser.Token
{
    public enum DelimitedTokenID { NewLine, FieldSeparate, FieldOpen, FieldClose, RecordSeparate, RecordOpen, RecordClose }

}
