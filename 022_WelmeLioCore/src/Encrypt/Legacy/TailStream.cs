/*
 * A write-only, unseekable stream that keeps only the most recent bytes written to it, up to a
 * fixed size, and exposes a copy of them through Buffer; disposing it zeroes and drops the stored
 * bytes.
 */
using System;
using System.IO;

namespace WelmeLio.Core.Encrypt.Legacy
{
    internal sealed class TailStream : Stream
    {
        private byte[] _buffer;
        private readonly int _bufferSize;
        /// <summary>
        /// Until _bufferFull is set, only the first _bufferIndex bytes hold data; after that the
        /// whole array holds the last _bufferSize bytes in write order and the index is no longer
        /// used.
        /// </summary>
        private int _bufferIndex;
        private bool _bufferFull;

        public TailStream(int bufferSize)
        {
            _buffer = new byte[bufferSize];
            _bufferSize = bufferSize;
        }

        /// <summary>
        /// Stream.Close calls Dispose(true), so this wipes the stored bytes.
        /// </summary>
        public void Clear()
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (_buffer != null)
                    {
                        Array.Clear(_buffer, 0, _buffer.Length);
                    }
                    _buffer = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Returns a copy so callers cannot alter the stored bytes; before the buffer fills, its
        /// unused end is still zeros.
        /// </summary>
        public byte[] Buffer => (byte[])_buffer.Clone();

        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException("Unseekable Stream");
        public override long Position
        {
            get => throw new NotSupportedException("Unseekable Stream");
            set => throw new NotSupportedException("Unseekable Stream");
        }

        public override void Flush()
        {
            // do nothing
        }
        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException("Unseekable Stream");
        }
        public override void SetLength(long value)
        {
            throw new NotSupportedException("Unseekable Stream");
        }
        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException("Unreadable Stream");
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (count == 0)
            {
                return;
            }

            // Once full, a write of count bytes shifts the kept bytes left by count and appends
            // the new ones at the end: for size 8 and count 3, bytes 3 to 7 move to 0 to 4 and the
            // new bytes land in 5 to 7.
            if (_bufferFull)
            {
                if (count > _bufferSize)
                {
                    // A write larger than the buffer replaces everything with its own last
                    // _bufferSize bytes.
                    System.Buffer.BlockCopy(buffer, offset + count - _bufferSize, _buffer, 0, _bufferSize);
                    return;
                }

                System.Buffer.BlockCopy(_buffer, count, _buffer, 0, _bufferSize - count);
                System.Buffer.BlockCopy(buffer, offset , _buffer, _bufferSize - count, count);
                return;
            }

            if (count > _bufferSize)
            {
                System.Buffer.BlockCopy(buffer, offset + count - _bufferSize, _buffer, 0, _bufferSize);
                _bufferFull = true;
                return;
            }

            // This write fills or overflows the buffer: with size 8, index 5 and count 4, stored
            // bytes 1 to 4 move to 0 to 3 and the new bytes go to 4 to 7, keeping the last 8 of
            // the 9 bytes written.
            if (count + _bufferIndex >= _bufferSize)
            {
                System.Buffer.BlockCopy(_buffer, _bufferIndex + count - _bufferSize, _buffer, 0, _bufferSize - count);
                System.Buffer.BlockCopy(buffer, offset, _buffer, _bufferSize - count, count);
                _bufferFull = true;
                return;
            }

            System.Buffer.BlockCopy(buffer, offset, _buffer, _bufferIndex, count);
            _bufferIndex += count;
        }
    }
}
