/*
 * Hosts an echo service and calls it in the same process, through a CustomBinding of text encoding
 * and PrilelixPipeTransportBindingElement. The host is opened before the factory makes its
 * channel, so a listener is already there when the call goes out. Returns 0 and prints the reply,
 * or returns 1 and prints the exception's type, message and first stack frame. The finally block
 * tears down the client and the host on both paths.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using WCF_NamedPipeEnhTransportLib;

namespace Examples
{
    /// <summary>
    /// Hosts a one-method service on the pipe transport and calls it through the same transport:
    /// Examples.exe WCF_NamedPipeEnhTransportLib &lt;text&gt;
    /// </summary>
    public static class WCF_NamedPipeEnhTransportLib
    {
        [ServiceContract]
        public interface IEcho
        {
            [OperationContract]
            string Echo(string text);
        }

        public class EchoService : IEcho
        {
            public string Echo(string text) { return "echo: " + text; }
        }

        public static int Run(string[] args)
        {
            var address = "net.pipe://localhost/PrilelixEcho" + System.Diagnostics.Process.GetCurrentProcess().Id;
            var binding = new CustomBinding(new TextMessageEncodingBindingElement(), new PrilelixPipeTransportBindingElement());
            var host = new ServiceHost(typeof(EchoService));
            host.AddServiceEndpoint(typeof(IEcho), binding, address);
            host.Open();
            var factory = new ChannelFactory<IEcho>(binding, address);
            try
            {
                // With no argument, the reply is "echo: hello".
                Console.WriteLine(factory.CreateChannel().Echo(args.Length > 0 ? args[0] : "hello"));
                return 0;
            }
            catch (Exception ex)
            {
                // The type, the message and the frame where the call stopped.
                Console.WriteLine(ex.GetType().Name + ": " + ex.Message + Environment.NewLine + ex.StackTrace.Split('\n')[0]);
                return 1;
            }
            finally
            {
                // Abort ends the factory and its channel at once, without the graceful close that
                // Close would attempt and that throws on a faulted channel.
                factory.Abort();
                host.Close();
            }
        }
    }
}
