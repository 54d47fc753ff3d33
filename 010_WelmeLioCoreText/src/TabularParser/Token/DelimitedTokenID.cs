/*
 * IDs for the tokens that the delimited cell processors match and switch on.
 */
namespace WelmeLio.Core.Text.TabularParser.Token
{
    public enum DelimitedTokenID
    {
        NewLine = 0,

        FieldSeparate,
        FieldOpen,
        FieldClose,

        RecordSeparate,
        RecordOpen,
        RecordClose
    }
}
