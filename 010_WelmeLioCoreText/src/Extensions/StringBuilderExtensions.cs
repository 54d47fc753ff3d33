using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WelmeLio.Core.Text.Extensions
{
   /// <summary>
   /// Extension helpers for StringBuilder: appending, trimming, searching and comparing in place.
   /// </summary>
   public static class StringBuilderExtensions
   {
      /// <summary>
      /// Determines whether this instance is null or empty.  (No white space checked)
      /// </summary>
      /// <param name="stringBuilder">The string builder.</param>
      /// <returns>
      ///   <c>true</c> if the specified string builder is null; otherwise, <c>false</c>.
      /// </returns>
      public static bool IsNullOrEmpty(this StringBuilder stringBuilder)
      {
         if (stringBuilder == null)
            return true;
         if (stringBuilder.Length == 0)
            return true;
         return false;
      }

      #region Appending

      /// <summary>
      /// Appends the specified enum, seperated by the seperator string.
      /// </summary>
      /// <param name="sb">The SB.</param>
      /// <param name="enumStrings">The enum.</param>
      /// <param name="strSeparator">The separator.</param>
      public static void Append(this StringBuilder sb, IEnumerable<string> enumStrings, string strSeparator)
      {
         foreach (string strValue in enumStrings)
         {
            // Adds the separator before every value once the builder is not empty, including
            // before the first value if the builder already had text.
            sb.Append(strValue, strSeparator);
         }
      }

      /// <summary>
      /// This appends the if greater than 0 used as a tack on.
      /// </summary>
      /// <param name="sb">The string builder.</param>
      /// <param name="stringValue">The string value, to be appended.</param>
      /// <param name="strSeparator">The separator, between the string builder and the s value if sb not empty.</param>
      public static void Append(this StringBuilder sb, string stringValue, string strSeparator)
      {
         if (sb.Length > 0)
         {
            sb.Append(strSeparator);
         }
         sb.Append(stringValue);
      }

      /// <summary>
      /// This appends value, and if not empty, uses the newline separator.
      /// </summary>
      /// <param name="sb">The string builder.</param>
      /// <param name="stringValue">The string value, to be appended.</param>
      public static void AppendNewLine(this StringBuilder sb, string stringValue)
      {
         if (sb.Length > 0)
         {
            sb.AppendLine();
         }
         sb.Append(stringValue);
      }

      #endregion

      #region Manipulation

      /// <summary>
      /// Substrings the specified string builder.
      /// </summary>
      /// <param name="sb">The string builder.</param>
      /// <param name="startIndex">Start index of the substring.</param>
      /// <param name="length">The length of the substring.</param>
      public static string Substring(this StringBuilder sb, int startIndex, int length)
      {
         return sb.ToString(startIndex, length);
      }

      /// <summary>
      /// Removes every character from the string builder equal to character.
      /// </summary>
      /// <param name="sb">the string builder</param>
      /// <param name="ch">the character to remove</param>
      /// <returns></returns>
      public static StringBuilder Remove(this StringBuilder sb, char ch)
      {
         // i only advances when no character was removed, because removing shifts the next
         // character into position i.
         int i=0;
         while (i < sb.Length)
         {
            if (sb[i] == ch)
            {
               sb.Remove(i, 1);
            }
            else
            {
               i++;
            }
         }
         return sb;
      }

      /// <summary>
      /// Removes from end, the specified num, uses remove internally.
      /// </summary>
      /// <param name="sb">The string builder.</param>
      /// <param name="num">The num to remove.</param>
      public static StringBuilder RemoveFromEnd(this StringBuilder sb, int num)
      {
         // Throws if num is larger than Length or negative.
         return sb.Remove(sb.Length - num, num);
      }

      /// <summary>
      /// Clears the string builder
      /// </summary>
      /// <param name="sb">The string builder.</param>
      public static void Clear(this StringBuilder sb)
      {
         // Instance methods take precedence over extensions, so sb.Clear() calls
         // StringBuilder.Clear. This runs only when called as a static method.
         sb.Length = 0;
      }

      /// <summary>
      /// Replaces the content of the string builder with the source string.
      /// </summary>
      /// <param name="sb">The string builder.</param>
      public static void Set(this StringBuilder sb, string strSource)
      {
         sb.Length = 0;
         sb.Append(strSource);
      }

      /// <summary>
      /// Removes white space from beginning of string builder.
      /// </summary>
      /// <param name="sb">The SB.</param>
      /// <returns></returns>
      public static StringBuilder LTrim(this StringBuilder sb)
      {
         if (sb.Length == 0)
         {
            return sb;
         }

         // Find the first non-space in the string.
         int i = 0;
         // When the builder is all whitespace, i ends at Length and everything is removed.
         for (; i < sb.Length; i++)
         {
            if (!Char.IsWhiteSpace(sb[i]))
            {
               break;
            }
         }

         // Remove the beginning spaces.
         sb.Remove(0, i);

         // Return me so that we can chain this up.
         return sb;
      }

      /// <summary>
      /// Removes a phrase from the beginning while the predMatch matches.
      /// </summary>
      /// <param name="sb">The SB.</param>
      /// <param name="predMatch">The PRED match.</param>
      /// <returns></returns>
      public static StringBuilder LTrim(this StringBuilder sb, Func<char, bool> predMatch)
      {
         if (sb.Length == 0)
         {
            return sb;
         }

         // Find the first non-matching character in the string.
         int i = 0;
         for (; i < sb.Length; i++)
         {
            if (!predMatch(sb[i]))
            {
               break;
            }
         }

         // Remove the beginning matches.
         sb.Remove(0, i);

         // Return me so that we can chain this up.
         return sb;
      }

      /// <summary>
      /// Removes white space from the end of the string builder.
      /// </summary>
      /// <param name="sb">The SB.</param>
      /// <returns></returns>
      public static StringBuilder RTrim(this StringBuilder sb)
      {
         if (sb.Length == 0)
         {
            return sb;
         }

         // Find the last non-space in the string.
         int i = sb.Length-1;
         // When the builder is all whitespace, i ends at -1 and the whole builder is removed.
         for (; i >= 0; i--)
         {
            if (!Char.IsWhiteSpace(sb[i]))
            {
               break;
            }
         }

         // Remove the trailing spaces.
         sb.Remove(i+1, sb.Length -i - 1);

         // Return me so that we can chain this up.
         return sb;
      }

      /// <summary>
      /// Removes a phrase from the end while the predMatch matches.
      /// </summary>
      /// <param name="sb">The SB.</param>
      /// <param name="predMatch">The PRED match.</param>
      /// <returns></returns>
      public static StringBuilder RTrim(this StringBuilder sb, Func<char, bool> predMatch)
      {
         if (sb.Length == 0)
         {
            return sb;
         }

         // Find the last non-matching character in the string.
         int i = sb.Length - 1;
         for (; i >= 0; i--)
         {
            if (!predMatch(sb[i]))
            {
               break;
            }
         }

         // Remove the trailing matches.
         sb.Remove(i + 1, sb.Length - i - 1);

         // Return me so that we can chain this up.
         return sb;
      }

      /// <summary>
      /// Trims the specified string builder.  Removes white space
      /// from content builder
      /// </summary>
      /// <param name="sb">The string builder.</param>
      /// <returns></returns>
      public static StringBuilder Trim(this StringBuilder sb)
      {
         if (sb.Length == 0)
         {
            return sb;
         }

         // Find the first non-space in the string.
         int i = 0;
         for (; i < sb.Length; i++)
         {
            if (!Char.IsWhiteSpace(sb[i]))
            {
               break;
            }
         }

         // Remove the beginning spaces.
         sb.Remove(0, i);

         // Stops here if the builder was all whitespace, so the end scan never runs on empty
         // content.
         if (sb.Length == 0)
         {
            return sb;
         }

         // Find the last non-space in the string.
         i = sb.Length-1;
         for (; i >= 0; i--)
         {
            if (!Char.IsWhiteSpace(sb[i]))
            {
               break;
            }
         }

         // Remove the trailing spaces.
         sb.Remove(i + 1, sb.Length - i - 1);

         // Return me so that we can chain this up.
         return sb;
      }


      #endregion

      #region Search

      /// <summary>
      /// Finds the first.
      /// </summary>
      /// <param name="stringBuilder">The string builder.</param>
      /// <param name="predMatch">The pred match.</param>
      /// <returns></returns>
      public static int FindFirst(this StringBuilder stringBuilder, Predicate<char> predMatch)
      {
         for (int i = 0; i < stringBuilder.Length; i++)
         {
            if (predMatch(stringBuilder[i]))
               return i;
         }
         return -1;
      }

      /// <summary>
      /// Finds the last.
      /// </summary>
      /// <param name="stringBuilder">The string builder.</param>
      /// <param name="predMatch">The pred match.</param>
      /// <returns></returns>
      public static int FindLast(this StringBuilder stringBuilder, Predicate<char> predMatch)
      {
         for (int i = stringBuilder.Length - 1; i >= 0 ; i--)
         {
            if (predMatch(stringBuilder[i]))
               return i;
         }
         return -1;
      }

      /// <summary>
      /// Indexes of.
      /// </summary>
      /// <param name="sb">The string builder.</param>
      /// <param name="value">The value.</param>
      public static int IndexOf(this StringBuilder sb, char value)
      {
         return sb.IndexOf(value, 0);
      }

      /// <summary>
      /// Indexes of.
      /// </summary>
      /// <param name="sb">The string builder.</param>
      /// <param name="value">The value.</param>
      /// <param name="startIndex">The start index.</param>
      public static int IndexOf(this StringBuilder sb, char value, int startIndex)
      {
         // A negative startIndex throws on indexing. A start at or past Length returns -1.
         for (int i = startIndex; i < sb.Length; i++)
         {
            if (sb[i] == value)
            {
               return i;
            }
         }
         return -1;
      }

      /// <summary>
      /// Indexes of.
      /// </summary>
      /// <param name="sb">The string builder.</param>
      /// <param name="value">The value.</param>		
      public static int IndexOf(this StringBuilder sb, string value)
      {
         return sb.IndexOf(value, 0, false);
      }

      /// <summary>
      /// Indexes of.
      /// </summary>
      /// <param name="sb">The string builder.</param>
      /// <param name="value">The value.</param>
      /// <param name="startIndex">The start index.</param>
      public static int IndexOf(this StringBuilder sb, string value, int startIndex)
      {
         return sb.IndexOf(value, startIndex, false);
      }

      /// <summary>
      /// Indexes of.
      /// </summary>
      /// <param name="sb">The string builder.</param>
      /// <param name="value">The value.</param>
      /// <param name="ignoreCase">if set to <c>true</c> [ignore case].</param>
      public static int IndexOf(this StringBuilder sb, string value, bool ignoreCase)
      {
         return sb.IndexOf(value, 0, ignoreCase);
      }

      /// <summary>
      /// Indexes of.
      /// </summary>
      /// <param name="sb">The string builder.</param>
      /// <param name="value">The value.</param>
      /// <param name="startIndex">The start index.</param>
      /// <param name="ignoreCase">if set to <c>true</c> [ignore case].</param>
      public static int IndexOf(this StringBuilder sb, string value, int startIndex, bool ignoreCase)
      {
         int length = value.Length;
         // For example sb.Length 10 and value length 3 gives 8, the number of possible start
         // positions. An empty value throws on value[0].
         int maxSearchLength = (sb.Length - length) + 1;

         if (!ignoreCase)
         {
            for (int i = startIndex; i < maxSearchLength; i++)
            {
               if (sb[i] == value[0])
               {
                  int index1 = 1;
                  while ((index1 < length) && (sb[i + index1] == value[index1]))
                  {
                     index1++;
                  }
                  if (index1 == length)
                  {
                     return i;
                  }
               }
            }
         }
         else
         {
            for (int i = startIndex; i < maxSearchLength; i++)
            {
               // Compares one char at a time using Char.ToLower with the current culture, so
               // multi-character case mappings are not matched.
               if (Char.ToLower(sb[i]) == Char.ToLower(value[0]))
               {
                  int index1 = 1;
                  while ((index1 < length) && (Char.ToLower(sb[i + index1]) == Char.ToLower(value[index1])))
                  {
                     index1++;
                  }
                  if (index1 == length)
                  {
                     return i;
                  }
               }
            }
         }
         return -1;
      }


      #endregion

      #region Compare and Test

      /// <summary>
      /// Starts the with.
      /// </summary>
      /// <param name="sb">The SB.</param>
      /// <param name="value">The value.</param>
      /// <returns></returns>
      public static bool StartsWith(this StringBuilder sb, string value)
      {
         return sb.StartsWith(value, 0, false);
      }

      /// <summary>
      /// Starts the with.
      /// </summary>
      /// <param name="sb">The SB.</param>
      /// <param name="value">The value.</param>
      /// <param name="ignoreCase">if set to <c>true</c> [ignore case].</param>
      /// <returns></returns>
      public static bool StartsWith(this StringBuilder sb, string value, bool ignoreCase)
      {
         return sb.StartsWith(value, 0, ignoreCase);
      }

      /// <summary>
      /// Determines whether this instance starts with the specified 
      /// sb's start point is start index, and the value is matched 
      /// based on ignore case setting.
      /// </summary>
      /// <param name="sb">The SB.</param>
      /// <param name="value">The value.</param>
      /// <param name="startIndex">The start index.</param>
      /// <param name="ignoreCase">if set to <c>true</c> [ignore case].</param>
      /// <returns>
      ///   <c>true</c> if the specified value starts with specified value; otherwise, <c>false</c>.
      /// </returns>
      public static bool StartsWith(this StringBuilder sb, string value, int startIndex, bool ignoreCase)
      {
         int length = value.Length;
         // For example startIndex 2 and length 3 means sb must hold at least 5 chars. An empty
         // value always returns true.
         int maxMatchLength = startIndex + length;

         if (sb.Length < maxMatchLength)
         {
            return false;
         }

         if (!ignoreCase)
         {
            for (int i = startIndex; i < maxMatchLength; i++)
            {
               if (sb[i] != value[i - startIndex])
               {
                  return false;
               }
            }
         }
         else
         {
            for (int i = startIndex; i < maxMatchLength; i++)
            {
               if (Char.ToLower(sb[i]) != Char.ToLower(value[i - startIndex]))
               {
                  return false;
               }
            }
         }
         return true;
      }

      /// <summary>
      /// Starts the with.
      /// </summary>
      /// <param name="sb">The SB.</param>
      /// <param name="cTest">The c test.</param>
      /// <returns></returns>
      public static bool StartsWith(this StringBuilder sb, char cTest)
      {
         if (sb.Length == 0)
         {
            return false;
         }
         return sb[0] == cTest;
      }

      /// <summary>
      /// Ends with.
      /// </summary>
      /// <param name="sb">The SB.</param>
      /// <param name="cTest">The c test.</param>
      /// <returns></returns>
      public static bool EndsWith(this StringBuilder sb, char cTest)
      {
         if (sb.Length == 0)
         {
            return false;
         }
         return sb[sb.Length - 1] == cTest;
      }

      /// <summary>
      /// Ends with any.
      /// </summary>
      /// <param name="sb">The SB.</param>
      /// <param name="acTest">The ac test.</param>
      /// <returns></returns>
      public static bool EndsWithAny(this StringBuilder sb, char[] acTest)
      {
         if (sb.Length == 0)
         {
            return false;
         }
         char cLast = sb[sb.Length - 1];
         // A null acTest throws unless the builder is empty.
         return acTest.Any(c => c == cLast);
      }

      /// <summary>
      /// Ends with any.
      /// </summary>
      /// <param name="sb">The string builder.</param>
      /// <param name="predMatch">The predicate that must match.</param>
      /// <returns></returns>
      public static bool EndsWithAny(this StringBuilder sb, Predicate<char> predMatch)
      {
         if (sb.Length == 0)
         {
            return false;
         }
         char cLast = sb[sb.Length - 1];
         return predMatch(cLast);
      }

      #endregion

      /// <summary>
      /// To the char array.
      /// </summary>
      /// <param name="sb">The 'this' string builder.</param>
      /// <returns></returns>
      public static char[] ToCharArray(this StringBuilder sb)
      {
         // Copies one char at a time through the indexer.
         char[] chData= new char[sb.Length];
         for (int i = 0; i < sb.Length; i++)
         {
            chData[i] = sb[i];
         }
         return chData;
      }
   }
}
