/*
 * One piece of parsed template source, either literal text or a token, with its content.
 */
using System;

namespace WelmeLio.Core.Text.Serialisation.Scripting.Interfaces
{
	public class ParsedPart
	{
		public enum Type
		{
			Text,
			Token
		}

		public ParsedPart.Type PartType;
		public string          Content;
	}
}
