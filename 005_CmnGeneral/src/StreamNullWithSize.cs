/*
 * Provides a write-only stream that discards what it is given but keeps a running total of the
 * bytes written, returned by both Length and Position; reading, seeking and setting the length
 * throw.
 */
using System;
using System.IO;

namespace CmnGeneral
{
	public class StreamNullWithSize : Stream
	{
		protected Int64 m_Length;

		public override bool CanRead
		{
			get { return false; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override bool CanWrite
		{
			get { return true; }
		}

		public override void Flush()
		{
		}

		public override long Length
		{
			get { return m_Length; }
		}

		public override long Position
		{
			get { return m_Length; }
			set { throw new NotImplementedException();  }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			throw new NotImplementedException();
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotImplementedException();
		}

		public override void SetLength(long value)
		{
			throw new NotImplementedException();
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			if( buffer == null || count < 0 )
				throw new ArgumentException();

			// Only count is added, so writes of 10 and 22 bytes leave Length at 32.
			m_Length += count;
		}
	}
}
