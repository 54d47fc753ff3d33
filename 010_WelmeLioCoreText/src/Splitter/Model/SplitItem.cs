/*
 * Pairs a split value with the token found before it; TokenValue puts the token first, so ("b",
 * ",") gives ",b".
 */
namespace WelmeLio.Core.Text.Splitter.Model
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

        public string TokenValue
        {
            get { return Token + Value; }
        }
    }
}
