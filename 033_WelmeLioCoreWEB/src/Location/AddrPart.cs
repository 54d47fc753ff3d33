namespace WelmeLio.Core.WEB.Location
{
	/// <summary>
	/// One piece of an address with its kind, as AddrCompiler joins them.
	/// </summary>
	public class AddrPart
	{
		public AddrPart( AddrPartType type, string value ) {
			Type	= type;
			Value	= value ?? string.Empty;
		}

		public AddrPartType Type { get; }

		public string Value { get; }
	}
}
