using System.Text.RegularExpressions;

namespace WelmeLio.Core.Forms.Windows
{
  public class Utility
  {
    /// <summary>
    /// Counts controls at every nesting level that take part in validation and carry a non-empty
    /// error message.
    /// </summary>
    public static int Controls_CountErrored(System.Windows.Forms.Control cntrlRoot, System.Windows.Forms.ErrorProvider errorProvider)
    {
      int iReturn = 0;

      foreach (System.Windows.Forms.Control cntrl in cntrlRoot.Controls)
      {
        if (cntrl.Controls.Count > 0)
        {
          iReturn += Controls_CountErrored(cntrl, errorProvider);
        }

        if (cntrl.CausesValidation && errorProvider.GetError(cntrl).Length > 0)
        {
          iReturn++;
        }
      }

      return iReturn;
    }

    public static void Controls_EnableActive(System.Windows.Forms.Control cntrlRoot, bool bEnable)
    {
      foreach (System.Windows.Forms.Control cntrl in cntrlRoot.Controls)
      {
        if (cntrl.Controls.Count > 0)
        {
          Controls_EnableActive(cntrl, bEnable);
        }

        // Labels and group boxes keep their state, but their children are still set by the
        // recursion above.
        if (!(cntrl is System.Windows.Forms.Label) &&
            !(cntrl is System.Windows.Forms.GroupBox))
        {
          cntrl.Enabled = bEnable;
        }
      }
    }

    /// <summary>
    /// Removes data bindings from every nested control, children before their parent.
    /// </summary>
    public static void Controls_ClearBindings(System.Windows.Forms.Control cntrlRoot)
    {
      foreach (System.Windows.Forms.Control cntrl in cntrlRoot.Controls)
      {
        if (cntrl.Controls.Count > 0)
        {
          Controls_ClearBindings(cntrl);
        }

        cntrl.DataBindings.Clear();
      }
    }

    /// <summary>
    /// Turns anchor tags into link-label text plus links, and leaves any other markup as literal
    /// text. When bReset is false, the output is appended to the existing text and links.
    /// </summary>
    public static void HTMLToLinkLabel(string strSource, System.Windows.Forms.LinkLabel llblTarget, bool bReset)
    {
      int iNextStart = 0;

      //We should not be doing this, as it will kill out all prefix links. We should only be reseting them, and the
      //programmer should ensure that it is done before calling this routine. The intent here will be to load a 
      //potentialy HTML string, like an error result.
      if (bReset)
      {
        llblTarget.Text = string.Empty;
        llblTarget.Links.Clear();
      }

      // Only href values made of the listed characters match, so other anchors stay as plain text.
      // Link text ends at the first closing tag.
      Regex regEx = new Regex("<a[0-9a-z\"':#%&\\./\\?\\+=_\\-\\s]*href\\s*=\\s*[\"|'](?<url>[0-9a-z:#%&\\./\\?\\+=_\\-]*)[\"|']\\s*>\\s*(?<name>(.(?!</a>))*.)</a>",
                               RegexOptions.IgnoreCase |
                               RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.Compiled);

      string strNormal;
      string strURL;
      string strName;

      foreach (Match match in regEx.Matches(strSource))
      {
        //Any thing that wasn't caught by the Regex is just normal text.
        strNormal = strSource.Substring(iNextStart, match.Index - iNextStart);
        llblTarget.Text += strNormal;

        strURL = match.Groups["url"].Value;
        // The link start is the text length after the name is appended, minus the name length. For
        // example, "See " followed by "docs" gives start 4 and length 4.
        strName = match.Groups["name"].Value;

        //Add the name to the LinkLabel.Text.
        llblTarget.Text += strName;
        //Link the name to the URL.
        llblTarget.Links.Add(llblTarget.Text.Length - strName.Length, strName.Length, strURL);

        // The next plain-text run begins right after this anchor.
        iNextStart = match.Index + match.Length;
      }

      //Get any remaining characters after the last link.
      strNormal = strSource.Substring(iNextStart, strSource.Length - iNextStart);

      //Output it as normal.
      llblTarget.Text += strNormal;
    }
  }
}
