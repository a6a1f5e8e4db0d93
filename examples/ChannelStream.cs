using System;
using System.IO;
using System.Threading.Tasks;

namespace Examples
{
    /// <summary>
    /// 024's ChannelStream over the OPL2 channel stand-in: the text given is written as a line on
    /// one end of a channel pair and read back on the other. Examples.exe ChannelStream [text]
    /// </summary>
    public static class ChannelStream
    {
        public static unsafe int Run(string[] args)
        {
            IOptOPL2_Channel.CreatePair(out IOptOPL2_Channel* pSend, out IOptOPL2_Channel* pReceive);
            using (var send = new global::ChannelStream())
            using (var receive = new global::ChannelStream())
            {
                send.SetChannel(pSend);
                receive.SetChannel(pReceive);
                receive.ReadTimeout = 5000;
                var reader = Task.Run(() => new StreamReader(receive).ReadLine());
                var writer = new StreamWriter(send);
                writer.WriteLine(args.Length > 0 ? string.Join(" ", args) : "hello over the channel");
                writer.Flush();
                Console.WriteLine("read: " + reader.Result);
            }
            return 0;
        }
    }
}
