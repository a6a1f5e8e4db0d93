/*
 * Exposes a native channel, held as a pointer, as a Stream that can read, write and time out but
 * not seek. Timeouts are stored as unsigned milliseconds, with uint.MaxValue meaning no limit, and
 * are converted to and from the Stream convention of -1. The pointer starts null, so
 * ThrowIfNotOpen fails until a channel is set; disposing releases the channel before the base
 * stream is disposed.
 */
using System;
using System.IO;
using System.Runtime.ExceptionServices;

public partial class ChannelStream : Stream
{
	protected unsafe IOptOPL2_Channel* m_pChannel;

	protected uint m_ReadTimeoutMs;

	protected uint m_WriteTimeoutMs;

	public unsafe ChannelStream()
	{
		bool constructed = false;
		try
		{
			this.m_pChannel = null;
			// Both timeouts start unlimited, which the getters report as -1.
			this.m_ReadTimeoutMs = uint.MaxValue;
			this.m_WriteTimeoutMs = uint.MaxValue;
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				base.Dispose(true);
			}
		}
	}

	public unsafe void ThrowIfNotOpen()
	{
		if (this.m_pChannel == null)
		{
			throw new Exception("No sub-channel has been set!");
		}
	}

	public override bool CanRead
	{
		get
		{
			return true;
		}
	}

	public override bool CanSeek
	{
		get
		{
			return false;
		}
	}

	public override bool CanTimeout
	{
		get
		{
			return true;
		}
	}

	public override bool CanWrite
	{
		get
		{
			return true;
		}
	}

	public override long Length
	{
		get
		{
			throw new NotSupportedException();
		}
	}

	public override long Position
	{
		get
		{
			throw new NotSupportedException();
		}
		set
		{
			throw new NotSupportedException();
		}
	}

	public override int ReadTimeout
	{
		get
		{
			uint timeoutMs = this.m_ReadTimeoutMs;
			int result;
			if (timeoutMs == uint.MaxValue)
			{
				result = -1;
			}
			else
			{
				result = (int)timeoutMs;
			}
			return result;
		}
		set
		{
			// Any negative value, not only -1, is stored as unlimited; for example, setting -5 and
			// then reading back gives -1.
			if (value < 0)
			{
				this.m_ReadTimeoutMs = uint.MaxValue;
			}
			else
			{
				this.m_ReadTimeoutMs = (uint)value;
			}
		}
	}

	public override int WriteTimeout
	{
		get
		{
			uint timeoutMs = this.m_WriteTimeoutMs;
			int result;
			if (timeoutMs == uint.MaxValue)
			{
				result = -1;
			}
			else
			{
				result = (int)timeoutMs;
			}
			return result;
		}
		set
		{
			// The same mapping as ReadTimeout applies: negative means unlimited.
			if (value < 0)
			{
				this.m_WriteTimeoutMs = uint.MaxValue;
			}
			else
			{
				this.m_WriteTimeoutMs = (uint)value;
			}
		}
	}

	public override long Seek(long offset, SeekOrigin origin)
	{
		throw new NotSupportedException();
	}

	public override void SetLength(long value)
	{
		throw new NotSupportedException();
	}

	[HandleProcessCorruptedStateExceptions]
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// The finally ensures the base stream is disposed even if releasing the channel
			// throws.
			try
			{
				this.ReleaseChannel();
			}
			finally
			{
				base.Dispose(true);
			}
			return;
		}
		base.Dispose(false);
	}
}
