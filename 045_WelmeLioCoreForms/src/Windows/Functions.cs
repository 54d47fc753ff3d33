/*
 * Shell helpers: three methods hand a URL, file or folder to the shell with UseShellExecute so the
 * registered handler opens it, and one builds the CF_HTML clipboard format for an HTML fragment.
 */
namespace WelmeLio.Core.Forms.Windows
{
  public static class Functions
  {
    /// <summary>
    /// Any exception from starting the process is discarded, so a URL that cannot be opened gives
    /// the caller no sign.
    /// </summary>
    public static void OpenURL(string strURL)
    {
      try
      {
        System.Diagnostics.Process p = new System.Diagnostics.Process();

        p.StartInfo.UseShellExecute = true;
        p.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
        p.StartInfo.FileName = strURL;

        p.Start();
      }
      catch (System.Exception)
      {
      }
    }

    public static void OpenFile(string strFileName)
    {
      try
      {
        System.Diagnostics.Process p = new System.Diagnostics.Process();

        p.StartInfo.UseShellExecute = true;
        p.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
        p.StartInfo.FileName = strFileName;

        p.Start();
      }
      catch (System.Exception)
      {
      }
    }

    public static void OpenFolder(string strFolderName)
    {
      try
      {
        System.Diagnostics.Process p = new System.Diagnostics.Process();

        p.StartInfo.UseShellExecute = true;
        p.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
        p.StartInfo.FileName = strFolderName;

        p.Start();
      }
      catch (System.Exception)
      {
      }
    }

    public static void CopyHtmlToDataObject(string strHTML, System.Windows.Forms.IDataObject doTarget)
    {
      //  Create HTML Clipboard data
      System.Text.Encoding enc = System.Text.Encoding.UTF8;

      // The fixed eight-digit fields keep the header the same byte length whether it holds zeros
      // or real offsets, which lets the offsets be measured from a zero-filled copy.
      string firstPart = "Version:0.9\r\n" +
                         "StartHTML:{0:00000000}\r\n" +
                         "EndHTML:{1:00000000}\r\n" +
                         "StartFragment:{2:00000000}\r\n" +
                         "EndFragment:{3:00000000}\r\n";

      string startFragment = "<html>\r\n<head>\r\n" +
                             "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=" + enc.WebName + "\">\r\n" +
                             "<title>HTML clipboard</title>\r\n</head>\r\n<body>\r\n<!--StartFragment-->";

      string endFragment = "<!--EndFragment-->\r\n</body>\r\n</html>\r\n";

      // Calculate offsets
      string tempS = string.Format(firstPart, 0, 0, 0, 0);

      // Offsets are UTF-8 byte counts, not character counts: the zero-filled header is 97 bytes,
      // so StartHTML is 97, and an "é" in strHTML adds two bytes to both EndFragment and EndHTML.
      int start0 = enc.GetByteCount(tempS);
      int start1 = start0 + enc.GetByteCount(startFragment);
      int end0 = start1 + enc.GetByteCount(strHTML);
      int end1 = end0 + enc.GetByteCount(endFragment);

      // Now full string
      string clipboardString = string.Format(firstPart, start0, end1, start1, end0) + startFragment + strHTML + endFragment;

      // Create Stream
      doTarget.SetData(System.Windows.Forms.DataFormats.Html, new System.IO.MemoryStream(enc.GetBytes(clipboardString)));
    }
  }
}
