/*
 * Scores how closely the end of a downloaded file matches a marker string.
 */
using System.IO;
using System.Text;

namespace WelmeLio.ApplicationCore.UpdateDownload.Helper
{
	internal static class UpdateHelper
	{
		/// <summary>
		/// Returns how many trailing bytes of the marker match the file's last bytes, counted from
		/// the end. A complete match gives the full length and a differing last byte gives 0. A
		/// file not longer than the marker, or a short read, also gives the marker length, while an
		/// empty marker gives 0.
		/// </summary>
		public static int FileContainsMarker(string fileName, string endMarker)
		{
			if (string.IsNullOrEmpty(endMarker))
			{
				return 0;
			}
			using (var fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
			{
				byte[] searchBytes = Encoding.ASCII.GetBytes(endMarker);

				if (fs.Length > searchBytes.Length)
				{
					// Check last content
					byte[] compareBytes = new byte[searchBytes.Length];

					fs.Seek(fs.Length - compareBytes.Length, System.IO.SeekOrigin.Begin);
					if (fs.Read(compareBytes, 0, compareBytes.Length) == compareBytes.Length)
					{
						int pos = searchBytes.Length - 1;

						while (pos >= 0)
						{
							if (searchBytes[pos] != compareBytes[pos])
							{
								break;
							}
							pos--;
						}
						return searchBytes.Length - (pos + 1);
					}
				}
			}
			return endMarker.Length;
		}
	}
}
