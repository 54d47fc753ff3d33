/*
 * Turns an identifier into words. An underscore becomes a space, and a space goes before an
 * uppercase letter that follows a lowercase letter; for example, FooBar_baz becomes Foo Bar baz.
 */
using System.Text;

namespace WelmeLio.ApplicationCore.Common.Extensions
{
	public static class StringExtensions
	{
		public static string AddSpace(this string strInput)
		{
			if (string.IsNullOrEmpty(strInput))
				return string.Empty;

			StringBuilder sbNaming = new StringBuilder(strInput.Length);
			char chCurrent;
			bool bLastUpper = true;

			for (int i = 0; i < strInput.Length; i++)
			{
				chCurrent = strInput[i];

				if (chCurrent == '_')
				{
					sbNaming.Append(' ');
					bLastUpper = true;
				}
				else
				{
					if (char.IsUpper(chCurrent))
					{
						if (!bLastUpper)
							sbNaming.Append(' ');

						bLastUpper = true;
					}
					else
					{
						// Digits and other non-letters count like uppercase here, so ab1C stays
						// ab1C.
						bLastUpper = !char.IsLetter(chCurrent);
					}

					sbNaming.Append(chCurrent);
				}
			}

			return sbNaming.ToString();
		}
	}
}
