/*
 * Kinds of delimiter token; NewLine is 0 and the rest follow in order.
 */
namespace WelmeLio.Core.Text.TokenParser.Delimited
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
