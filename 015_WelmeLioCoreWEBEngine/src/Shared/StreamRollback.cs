using System;
using System.IO;

namespace WelmeLio.Core.WEBEngine.Shared
{
  /// <summary>
  /// Reads a forward-only stream (such as a response) while keeping what was read, so a reader can
  /// go back and read it again, for example after the encoding has been found.
  /// </summary>
  public class StreamRollback : Stream
  {
    private readonly Stream _streamSource;
    private MemoryStream _memoryRecord = new MemoryStream();
    private long _lngPosition;
    private bool _bRecording = true;

    public StreamRollback(Stream streamSource)
    {
      _streamSource = streamSource;
    }

    public override bool CanRead => true;

    public override bool CanSeek => false;

    public override bool CanWrite => false;

    public override long Length => throw new NotSupportedException();

    public override long Position
    {
      get => _lngPosition;
      set => throw new NotSupportedException();
    }

    /// <summary>
    /// Goes back to a position already read. With bRelease, bytes read from the source from then on
    /// are not kept, so no later rollback can reach them.
    /// </summary>
    public void Rollback(long lngPosition, bool bRelease)
    {
      if (lngPosition < 0 || lngPosition > _lngPosition || lngPosition > _memoryRecord.Length)
        throw new ArgumentOutOfRangeException(nameof(lngPosition));

      _lngPosition = lngPosition;
      _bRecording = !bRelease;
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
      // Kept bytes are read again before the source is read further.
      if (_lngPosition < _memoryRecord.Length)
      {
        _memoryRecord.Position = _lngPosition;
        int intKept = _memoryRecord.Read(buffer, offset, (int)Math.Min(count, _memoryRecord.Length - _lngPosition));
        _lngPosition += intKept;
        return intKept;
      }

      int intRead = _streamSource.Read(buffer, offset, count);

      if (_bRecording && intRead > 0)
      {
        _memoryRecord.Position = _memoryRecord.Length;
        _memoryRecord.Write(buffer, offset, intRead);
      }

      _lngPosition += intRead;
      return intRead;
    }

    public override void Flush()
    {
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
      throw new NotSupportedException();
    }

    public override void SetLength(long value)
    {
      throw new NotSupportedException();
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// The source stream belongs to its reader and is left open.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && _memoryRecord != null)
      {
        _memoryRecord.Dispose();
        _memoryRecord = null;
      }

      base.Dispose(disposing);
    }
  }
}
