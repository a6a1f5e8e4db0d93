/*
 * Tests a custom WCF named-pipe transport binding element paired with text encoding. One test
 * writes an encoded SOAP request straight into the service's pipe through the library's pipe
 * client stream and waits for the service to record it. The others build channel listeners and
 * factories from the binding directly, to check the client folder restriction, accepting with an
 * infinite timeout, and asynchronous close. Each test uses a fresh pipe address and aborts its
 * host, listener and factory in finally blocks.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Xml;
using WCF_NamedPipeEnhLib;
using WCF_NamedPipeEnhTransportLib;
using Xunit;

namespace Tests
{
    [Collection("Libraries")]
    public class PrilelixPipeTransportTests
    {
        [ServiceContract]
        public interface IEcho
        {
            [OperationContract]
            string Echo(string text);
        }

        public class EchoService : IEcho
        {
            /// <summary>
            /// These are static because ServiceHost creates the service instances itself, and the
            /// test must read the last text and wait on the event from outside them.
            /// </summary>
            public static string s_strLast;
            public static readonly ManualResetEvent s_called = new ManualResetEvent(false);
            public string Echo(string text) { s_strLast = text; s_called.Set(); return "echo: " + text; }
        }

        private static string NewAddress()
        {
            // A new GUID in each address keeps tests from sharing a pipe name.
            return "net.pipe://localhost/PrilelixTest" + Guid.NewGuid().ToString("N");
        }

        private static CustomBinding Binding(string strRestrictClientsDir)
        {
            // A null RestrictClientsDir means no folder check; otherwise only clients running from
            // that folder are accepted.
            return new CustomBinding(new TextMessageEncodingBindingElement(),
                new PrilelixPipeTransportBindingElement { RestrictClientsDir = strRestrictClientsDir });
        }

        /// <summary>
        /// The client channel's request and the service's reply are both written through
        /// EndpointAddress.ApplyTo, which Mono leaves unimplemented. So the request goes into the
        /// pipe as the client channel would encode it, and the call is followed until the service
        /// has it.
        /// </summary>
        [Fact]
        public void RequestReachesService()
        {
            var address = NewAddress();
            var host = new ServiceHost(typeof(EchoService));
            host.AddServiceEndpoint(typeof(IEcho), Binding(null), address);
            host.Open();
            try
            {
                // a short request, and one longer than the first read of 8192 bytes
                foreach (var text in new[] { "hi", new string('x', 8000) })
                {
                    // Reset before each pass, so WaitOne can succeed only on this request's call.
                    EchoService.s_called.Reset();
                    var request = Message.CreateMessage(MessageVersion.Soap12WSAddressing10, "http://tempuri.org/IEcho/Echo",
                        XmlReader.Create(new StringReader("<Echo xmlns=\"http://tempuri.org/\"><text>" + text + "</text></Echo>")));
                    // To, MessageId and an anonymous ReplyTo are set by hand, as a request-reply
                    // client channel would set them under WS-Addressing 1.0.
                    request.Headers.To = new Uri(address);
                    request.Headers.MessageId = new UniqueId();
                    request.Headers.ReplyTo = new EndpointAddress(EndpointAddress.AnonymousUri);
                    // Encoded by a new text encoder of the kind the binding uses, into a pooled
                    // buffer capped at 65536 bytes; Array, Offset and Count mark the bytes that
                    // were written.
                    var buffer = new TextMessageEncodingBindingElement().CreateMessageEncoderFactory().Encoder
                        .WriteMessage(request, 65536, BufferManager.CreateBufferManager(0, 65536));
                    // The pipe name is the path part of the address, so the stream opens the pipe
                    // the host listens on.
                    using (var pipe = new NamedPipeClientStreamEnh(new Uri(address).AbsolutePath))
                    {
                        pipe.Write(buffer.Array, buffer.Offset, buffer.Count);
                        // Waits up to 10 seconds for the service to run, then checks that the full
                        // text arrived intact.
                        Assert.True(EchoService.s_called.WaitOne(10000));
                        Assert.Equal(text, EchoService.s_strLast);
                    }
                }
            }
            finally
            {
                host.Abort();
            }
        }

        [Fact]
        public void OnlyClientsFromTheFolderAreAccepted()
        {
            // The first pass restricts clients to this process's own folder and must accept. The
            // second names a temp folder this process does not run from and must reject the
            // client.
            var strOwnDir = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            foreach (var strDir in new[] { strOwnDir, Path.Combine(Path.GetTempPath(), "PrilelixOtherDir") })
            {
                var address = NewAddress();
                var binding = Binding(strDir);
                var listener = binding.BuildChannelListener<IReplyChannel>(new Uri(address));
                listener.Open();
                var factory = binding.BuildChannelFactory<IRequestChannel>();
                factory.Open();
                try
                {
                    var client = factory.CreateChannel(new EndpointAddress(address));
                    // Opening the client connects the pipe, but the listener checks the client
                    // when it accepts, so a rejection shows up as a CommunicationException from
                    // AcceptChannel.
                    client.Open();
                    if (strDir == strOwnDir)
                        Assert.NotNull(listener.AcceptChannel(TimeSpan.FromSeconds(10)));
                    else
                        Assert.Equal("Unauthorized client!", Assert.Throws<CommunicationException>(() => listener.AcceptChannel(TimeSpan.FromSeconds(10))).Message);
                }
                finally
                {
                    // Abort tears down the factory and listener at once, with no graceful close
                    // that could wait or throw.
                    factory.Abort();
                    listener.Abort();
                }
            }
        }

        [Fact]
        public void AcceptWaitsWithAnInfiniteTimeout()
        {
            var address = NewAddress();
            var binding = Binding(null);
            var listener = binding.BuildChannelListener<IReplyChannel>(new Uri(address));
            listener.Open();
            var factory = binding.BuildChannelFactory<IRequestChannel>();
            factory.Open();
            try
            {
                factory.CreateChannel(new EndpointAddress(address)).Open();
                // TimeSpan.MaxValue is passed as the timeout; the client has already opened, so
                // the accept returns a channel.
                Assert.NotNull(listener.AcceptChannel(TimeSpan.MaxValue));
            }
            finally
            {
                factory.Abort();
                listener.Abort();
            }
        }

        [Fact]
        public void ListenerClosesAsynchronously()
        {
            var listener = Binding(null).BuildChannelListener<IReplyChannel>(new Uri(NewAddress()));
            listener.Open();
            // BeginClose has no callback, and EndClose blocks until the close finishes, after
            // which the state must be Closed.
            listener.EndClose(listener.BeginClose(null, null));
            Assert.Equal(CommunicationState.Closed, listener.State);
        }
    }
}
