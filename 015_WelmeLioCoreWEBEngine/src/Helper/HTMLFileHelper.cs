using System.IO;
using System.Text;
using WelmeLio.Core.WEB.Shared;
using WelmeLio.Core.WEBEngine.Shared;


namespace WelmeLio.Core.WEBEngine.Helper
{
  public static class HTMLFileHelper
  {
    // Memory Stream as Parameter, as Memory Stream can seek position
    public static Encoding DetectEncoding(Stream memoryStream, Encoding encodingDefault)
    {
      // from Byte order mark (BOM)
      Encoding encodingProc = null;
      Encoding encodingUsed = null;

      int iLengthPreAmble = EncodingCache.Cache.PreAmbleMaxLength;
      byte[] arrbyPreAmble = new byte[iLengthPreAmble];
      int iLengthPreAmbleRead = memoryStream.Read(arrbyPreAmble, 0, arrbyPreAmble.Length);

      // A stream shorter than the longest preamble is treated as having no BOM.
      if (iLengthPreAmbleRead >= iLengthPreAmble)
      {
        int iPreambleLength = 0;
        encodingProc = EncodingCache.Cache.GetBufferEncoding(arrbyPreAmble, ref iPreambleLength);
        // Skips the BOM so the pre-parser does not read it as text.
        memoryStream.Seek(iPreambleLength, SeekOrigin.Begin);
      }

      encodingProc = encodingProc ?? encodingDefault;

      // from html meta content type;
      // Detect encoding must create StreamReader for Buffered IO. Meta Descriptiojn can appear e.g after Script Tag
      using (var streamReaderSource = new StreamReader(memoryStream, encodingProc, false, 1024, true))
      {
        var ioHTMLPreParser = new HTMLPreParser();

        ioHTMLPreParser.ProcessSource(streamReaderSource);

        encodingUsed = ioHTMLPreParser.EncodingDetected;
      }

      memoryStream.Seek(0, SeekOrigin.Begin);

      // A charset declared in the markup wins over the BOM or the default.
      return encodingUsed ?? encodingProc;
    }
  }
}
