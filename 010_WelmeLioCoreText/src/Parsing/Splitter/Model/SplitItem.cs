/*
 * Pairs a piece of split text with the separator text that came before it; TokenValue joins them,
 * so token "," and value "b" give ",b".
 */
namespace WelmeLio.Core.Text.Parsing.Splitter.Model
{
    public struct SplitItem
    {

        public SplitItem(string value, string token)
        {
            Value = value;
            Token = token;
        }

        public string Value { get; }
        public string Token { get; }
        public string TokenValue { get { return Token + Value; } }

    }
}
