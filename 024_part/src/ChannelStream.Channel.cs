using System;
using System.IO;

/// <summary>
/// The channel half: SetChannel attaches a native sub-channel, which the stream then owns and
/// releases. Read and Write pass the stream's timeouts to the channel; a read that times out
/// throws TimeoutException, and a write to a closed channel throws IOException.
/// </summary>
public partial class ChannelStream
{
	public unsafe void SetChannel(IOptOPL2_Channel* pChannel)
	{
		this.ReleaseChannel();
		this.m_pChannel = pChannel;
	}

	public unsafe void ReleaseChannel()
	{
		IOptOPL2_Channel* pChannel = this.m_pChannel;
		if (pChannel != null)
		{
			this.m_pChannel = null;
			pChannel->Release();
		}
	}

	public unsafe override int Read(byte[] buffer, int offset, int count)
	{
		this.ThrowIfNotOpen();
		int result;
		fixed (byte* pBuffer = buffer)
		{
			result = this.m_pChannel->Read(pBuffer + offset, count, this.m_ReadTimeoutMs);
		}
		if (result < 0)
		{
			throw new TimeoutException("The channel read timed out!");
		}
		return result;
	}

	public unsafe override void Write(byte[] buffer, int offset, int count)
	{
		this.ThrowIfNotOpen();
		int result;
		fixed (byte* pBuffer = buffer)
		{
			result = this.m_pChannel->Write(pBuffer + offset, count, this.m_WriteTimeoutMs);
		}
		if (result != count)
		{
			throw new IOException("The channel write failed!");
		}
	}

	public unsafe override void Flush()
	{
		this.ThrowIfNotOpen();
		this.m_pChannel->Flush();
	}
}
