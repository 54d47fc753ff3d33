using System.IO;
using System.Text;

namespace WelmeLio.ApplicationCore.WPF.UpdateManagment.Helper
{
  /// <summary>
  /// Helper for the update services
  /// </summary>
  internal static class UpdateHelper
  {
    /// <summary>
    /// Reads the bytes at the end of the specified file for comparison with the specified end marker
    /// </summary>
    /// <param name="fileName">The file to be read</param>
    /// <param name="endMarker">The terminator to be checked</param>
    /// <returns>0 for an empty <paramref name="endMarker"/>; otherwise the number of trailing
    /// bytes of the file that match the end of <paramref name="endMarker"/>. If the file is not
    /// longer than the marker or cannot be read completely, the length of
    /// <paramref name="endMarker"/> is returned.</returns>
    public static int FileContainsMarker(string fileName, string endMarker)
    {
      // Checked before opening the file, so an empty marker returns 0 even when the file does not
      // exist.
      if (string.IsNullOrEmpty(endMarker))
        return 0;

      using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
      {
        // Non-ASCII marker characters encode as '?', so they only match a literal '?' in the file.
        byte[] end = Encoding.ASCII.GetBytes(endMarker);
        // A file no longer than the marker, including one exactly its length, skips the comparison
        // and returns the full marker length.
        if (fileStream.Length > end.Length)
        {
          byte[] fileEnd = new byte[end.Length];
          fileStream.Seek(fileStream.Length - fileEnd.Length, SeekOrigin.Begin);
          if (fileStream.Read(fileEnd, 0, fileEnd.Length) == fileEnd.Length)
          {

            int i;
            // Compares from the last byte backwards and stops at the first mismatch. Example: with
            // a 5-byte marker whose last two bytes match, i stops at 2 and the result is 5 - 3 =
            // 2.
            for (i = (end.Length - 1); i >= 0; i--)
            {
              if (end[i] != fileEnd[i]) break;
            }
            return (end.Length - (i + 1));
          }
        }
      }
      // Reached on a short file or short read and returns the character count, which equals the
      // byte count because ASCII encoding maps each character to one byte.
      return endMarker.Length;
    }
  }
}
