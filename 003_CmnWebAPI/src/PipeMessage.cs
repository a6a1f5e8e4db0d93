/*
 * Frames commands and answers on a stream and reads them back whole. Both write methods send the
 * header from BitConverter, then the payload, then flush. Read blocks on ReadAsync, and both read
 * paths fill the header and then the body through ReadAllAsync.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace CmnWebAPI
{
    /// <summary>
    /// One command or answer on a byte-mode pipe: its length as a little-endian Int32, then its
    /// bytes. Reading returns null when the other end closed the pipe before a message began.
    /// </summary>
    internal static class PipeMessage
    {
        public static void Write(Stream stream, byte[] data, int offset, int count)
        {
            // The header carries count, not data.Length. For example, offset 2 and count 5 on a
            // 10-byte array give header 5 and five bytes.
            stream.Write(BitConverter.GetBytes(count), 0, 4);
            stream.Write(data, offset, count);
            stream.Flush();
        }

        public static async Task WriteAsync(Stream stream, byte[] data, CancellationToken cancel)
        {
            await stream.WriteAsync(BitConverter.GetBytes(data.Length), 0, 4, cancel);
            await stream.WriteAsync(data, 0, data.Length, cancel);
            await stream.FlushAsync(cancel);
        }

        public static byte[] Read(Stream stream)
        {
            // GetResult rethrows the original exception rather than an AggregateException.
            return ReadAsync(stream, CancellationToken.None).GetAwaiter().GetResult();
        }

        public static async Task<byte[]> ReadAsync(Stream stream, CancellationToken cancel)
        {
            byte[] header = new byte[4];
            if (!await ReadAllAsync(stream, header, true, cancel))
            {
                return null;
            }
            // A header of 0 gives an empty array, not null, so an empty message differs from a
            // closed pipe.
            byte[] data = new byte[BitConverter.ToInt32(header, 0)];
            await ReadAllAsync(stream, data, false, cancel);
            return data;
        }

        private static async Task<bool> ReadAllAsync(Stream stream, byte[] buffer, bool bMayEnd, CancellationToken cancel)
        {
            int total = 0;
            while (total < buffer.Length)
            {
                // A read may return fewer bytes than asked, so the loop advances total until the
                // buffer is full.
                int n = await stream.ReadAsync(buffer, total, buffer.Length - total, cancel);
                if (n == 0)
                {
                    // A clean end is only allowed before the first header byte. Two of four header
                    // bytes followed by the end throw instead.
                    if (bMayEnd && total == 0)
                    {
                        return false;
                    }
                    throw new EndOfStreamException("The pipe closed in the middle of a message!");
                }
                total += n;
            }
            return true;
        }
    }
}
