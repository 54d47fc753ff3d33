/*
 * Converts between 1-based spreadsheet-style column numbers and letters in bijective base 26. For
 * example, 1 is A, 26 is Z, and 28 is AB. Zero or negative indexes produce an empty string.
 */
namespace WelmeLio.Core.TextTable.Helper
{
  public static class TextAddressHelper
  {
    public static string ColumnIndexToColumnLetter(int colIndex)
    {
      int div = colIndex;
      string columnLetter = string.Empty;
      while (div > 0)
      {
        // Subtracting 1 before the modulo makes 26 map to Z rather than to a carry. Tracing 28:
        // mod 1 gives B, div becomes 1, mod 0 gives A, so the result is "AB".
        int mod = (div - 1) % 26;
        columnLetter = ((char)(65 + mod)).ToString() + columnLetter;
        div = (div - mod) / 26;
      }
      return columnLetter;
    }

    public static int ColumnLetterToColumnIndex(string columnLetter)
    {
      char[] characters = columnLetter.ToCharArray();
      int sum = 0;
      for (int i = 0; i < characters.Length; i++)
      {
        char character = char.ToUpper(characters[i]);
        if (character >= 'A' && character <= 'Z')
        {
          sum *= 26;
          // Letters count 1 to 26, so "AB" gives 1*26+2 = 28, and an empty string gives 0.
          sum += (character - 'A' + 1);
        }
        else
        {
          throw new System.FormatException();
        }
      }
      return sum;
    }

    public static bool TryColumnLetterToColumnIndex(string columnLetter, out int sum)
    {
      sum = 0;
      char[] characters = columnLetter.ToCharArray();
      for (int i = 0; i < characters.Length; i++)
      {
        char character = char.ToUpper(characters[i]);
        if (character >= 'A' && character <= 'Z')
        {
          sum *= 26;
          sum += (character - 'A' + 1);
        }
        else
        {
          // Any non-letter resets the result to 0 and reports failure instead of throwing as
          // ColumnLetterToColumnIndex does.
          sum = 0;
          return false;
        }
      }

      return true;
    }
  }
}
