/*
 * Turns identifier-style text into spaced words. Each underscore becomes a space, and a space goes
 * before an uppercase letter that directly follows a lowercase letter.
 */
using System.Text;

namespace WelmeLio.ApplicationCore.Boot.Extensions
{
    public static class StringExtensions
    {        

        public static string AddSpace(this string strInput)
        {
            // Null input returns an empty string instead of throwing.
            if (string.IsNullOrEmpty(strInput))
            {
                return string.Empty;
            }

            StringBuilder sbReturn = new StringBuilder(strInput.Length);
            char chrCurrent;
            // Set when the next uppercase letter needs no space in front: at the start, and after
            // an underscore, an uppercase letter or a non-letter. Runs of capitals like "ABC"
            // therefore stay together.
            bool bDownAndIn = true;

            for (int intIndex = 0; intIndex < strInput.Length; ++intIndex)
            {
                chrCurrent = strInput[intIndex];
                
                if (chrCurrent == '_')
                {
                    sbReturn.Append(' ');                    
                    bDownAndIn = true;
                }
                else
                {
                    if (char.IsUpper(chrCurrent))
                    {
                        if (!bDownAndIn)
                        {
                            sbReturn.Append(' ');
                        }                                                 

                        bDownAndIn = true;
                    }
                    else
                    {      
                        // Digits and other non-letters also suppress the space, so "Abc1D" stays
                        // unchanged, while "HelloWorld_foo" becomes "Hello World foo".
                        bDownAndIn = !char.IsLetter(chrCurrent);
                    }

                    sbReturn.Append(chrCurrent);
                }
            }

            return sbReturn.ToString();
        }
    }
}
