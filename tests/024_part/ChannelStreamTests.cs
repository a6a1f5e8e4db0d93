/*
 * Tests a Stream over a paired channel: two ChannelStream objects joined by CreatePair pass bytes
 * from one to the other in both directions. The tests cover text, offset and count handling, read
 * timeouts, end of stream after the writer is disposed, and the errors for a closed peer or an
 * unset channel.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
    [Collection("Libraries")]
    public class ChannelStreamTests
    {
        static unsafe void Connect(ChannelStream a, ChannelStream b)
        {
            // CreatePair returns two native channel pointers, and each stream gets one; this is
            // why the method is unsafe.
            IOptOPL2_Channel.CreatePair(out IOptOPL2_Channel* pA, out IOptOPL2_Channel* pB);
            a.SetChannel(pA);
            b.SetChannel(pB);
        }

        [Fact]
        public async Task BytesWrittenOnOneEndAreReadOnTheOther()
        {
            using (var a = new ChannelStream())
            using (var b = new ChannelStream())
            {
                Connect(a, b);
                var reader = new StreamReader(b, Encoding.UTF8);
                var read = Task.Run(() => reader.ReadLine());
                var writer = new StreamWriter(a, new UTF8Encoding(false));
                writer.WriteLine("hello channel");
                writer.Flush();
                Assert.Equal("hello channel", await read);

                // Offset 1 and count 2 send the bytes 8 and 7. Reading into offset 1 with room for
                // 3 returns the 2 bytes available and leaves slots 0 and 3 at zero.
                b.Write(new byte[] { 9, 8, 7 }, 1, 2);
                var buffer = new byte[4];
                Assert.Equal(2, a.Read(buffer, 1, 3));
                Assert.Equal(new byte[] { 0, 8, 7, 0 }, buffer);
            }
        }

        [Fact]
        public void TimeoutsClosedEndsAndMissingChannelsAreReported()
        {
            Assert.Equal("No sub-channel has been set!", Assert.Throws<Exception>(() => new ChannelStream().Read(new byte[1], 0, 1)).Message);

            var a = new ChannelStream();
            using (var b = new ChannelStream())
            {
                Connect(a, b);
                b.ReadTimeout = 50;
                Assert.Equal(50, b.ReadTimeout);
                Assert.Throws<TimeoutException>(() => b.Read(new byte[1], 0, 1));

                a.WriteByte(1);
                // After a is disposed, b still reads the byte already sent, then -1 for end of
                // stream, and writing toward the closed end throws IOException.
                a.Dispose();
                Assert.Equal(1, b.ReadByte());
                Assert.Equal(-1, b.ReadByte());
                Assert.Throws<IOException>(() => b.WriteByte(2));
            }
        }
    }
}
