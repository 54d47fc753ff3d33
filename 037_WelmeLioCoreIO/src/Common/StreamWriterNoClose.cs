namespace WelmeLio.Core.IO.Common {
	using System.IO;
	using System.Text;

	public class StreamWriterNoClose : StreamWriter {
		public StreamWriterNoClose(Stream stream, Encoding encoding)
			: base(stream, encoding) {

		}

		public StreamWriterNoClose(Stream stream)
			: base(stream) {

		}

		/// <summary>
		/// Flushes pending text first, then disposes with false so the base class does not close
		/// the underlying stream.
		/// </summary>
		protected override void Dispose(bool disposeManaged) {
			//Close stream within StreamWriter - which should also close stream. Do not close contained stream.
			if (disposeManaged && BaseStream != null)
				Flush();
			base.Dispose(false);
		}
	}
}
