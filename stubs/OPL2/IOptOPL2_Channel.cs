/*
 * Stand-in for the native OPL2 library's sub-channel interface IOptOPL2_Channel, which 024's
 * ChannelStream holds by pointer and which can't be had. CreatePair makes two connected ends in
 * unmanaged memory: what one end writes, the other reads, in order. Read waits up to the timeout
 * (uint.MaxValue waits for ever) and returns the bytes read, 0 once the other end is released and
 * nothing is left, or -1 on a timeout. Write returns the bytes written, or -1 when the other end
 * is released. Release closes this end and frees it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

public unsafe struct IOptOPL2_Channel
{
	private IntPtr m_Handle;

	public static void CreatePair(out IOptOPL2_Channel* pFirst, out IOptOPL2_Channel* pSecond)
	{
		Pipe a = new Pipe();
		Pipe b = new Pipe();
		pFirst = Allocate(new End { In = a, Out = b });
		pSecond = Allocate(new End { In = b, Out = a });
	}

	public int Read(byte* pBuffer, int count, uint timeoutMs)
	{
		Pipe pipe = this.GetEnd().In;
		DateTime deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs == uint.MaxValue ? 0 : timeoutMs);
		lock (pipe)
		{
			while (pipe.Bytes.Count == 0 && !pipe.Closed)
			{
				if (timeoutMs == uint.MaxValue)
				{
					Monitor.Wait(pipe);
				}
				else
				{
					TimeSpan left = deadline - DateTime.UtcNow;
					if (left <= TimeSpan.Zero || !Monitor.Wait(pipe, left))
					{
						if (pipe.Bytes.Count == 0 && !pipe.Closed)
						{
							return -1;
						}
					}
				}
			}
			int n = Math.Min(count, pipe.Bytes.Count);
			for (int i = 0; i < n; i++)
			{
				pBuffer[i] = pipe.Bytes.Dequeue();
			}
			return n;
		}
	}

	public int Write(byte* pBuffer, int count, uint timeoutMs)
	{
		Pipe pipe = this.GetEnd().Out;
		lock (pipe)
		{
			if (pipe.Closed)
			{
				return -1;
			}
			for (int i = 0; i < count; i++)
			{
				pipe.Bytes.Enqueue(pBuffer[i]);
			}
			Monitor.PulseAll(pipe);
			return count;
		}
	}

	public void Flush()
	{
		// Written bytes go to the other end at once, so nothing is held back here.
	}

	public void Release()
	{
		GCHandle handle = GCHandle.FromIntPtr(this.m_Handle);
		End end = (End)handle.Target;
		end.In.Close();
		end.Out.Close();
		handle.Free();
		this.m_Handle = IntPtr.Zero;
		fixed (IOptOPL2_Channel* pThis = &this)
		{
			Marshal.FreeHGlobal((IntPtr)pThis);
		}
	}

	private End GetEnd()
	{
		return (End)GCHandle.FromIntPtr(this.m_Handle).Target;
	}

	private static IOptOPL2_Channel* Allocate(End end)
	{
		IOptOPL2_Channel* p = (IOptOPL2_Channel*)Marshal.AllocHGlobal(sizeof(IOptOPL2_Channel));
		p->m_Handle = GCHandle.ToIntPtr(GCHandle.Alloc(end));
		return p;
	}

	private sealed class Pipe
	{
		public readonly Queue<byte> Bytes = new Queue<byte>();
		public bool Closed;

		public void Close()
		{
			lock (this)
			{
				this.Closed = true;
				Monitor.PulseAll(this);
			}
		}
	}

	private sealed class End
	{
		public Pipe In;
		public Pipe Out;
	}
}
