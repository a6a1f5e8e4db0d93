/*
 * Stand-in for the MTO instrument's embedded web server (TCP port 80 on 169.254.1.x), which
 * 014 clsCheckEthernet asks for /client.shtml to find the instrument and time its replies. It
 * listens on 127.0.0.1 only. Each connection gets one request (sent without a line end), one
 * HTML reply naming the page, then the send side is shut and the client's acknowledgements are
 * read until it closes. m_iDelayMs makes it answer as slowly as an instrument on a slow network.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MTOWebServer
{
    public class clsMTOWebServer
    {
        public int m_iRequests;
        public int m_iDelayMs;
        private TcpListener m_tlListen;
        private Thread m_thRun;

        /// <summary>
        /// Starts listening on 127.0.0.1 (port 0 takes a free one) and returns the port.
        /// </summary>
        public int iStart(int iPort)
        {
            m_tlListen = new TcpListener(IPAddress.Loopback, iPort);
            m_tlListen.Start();
            m_thRun = new Thread(vRun) { IsBackground = true };
            m_thRun.Start();
            return ((IPEndPoint)m_tlListen.LocalEndpoint).Port;
        }

        public void vStop()
        {
            m_tlListen.Stop();
            m_thRun.Join();
        }

        private void vRun()
        {
            while (true)
            {
                Socket sClient;
                try
                {
                    sClient = m_tlListen.AcceptSocket();
                }
                catch (SocketException)
                {
                    return;     // stopped
                }
                ThreadPool.QueueUserWorkItem(o => vServe(sClient));
            }
        }

        private void vServe(Socket sClient)
        {
            byte[] baBuf = new byte[1024];
            try
            {
                sClient.ReceiveTimeout = 2000;
                string strReq = Encoding.UTF8.GetString(baBuf, 0, sClient.Receive(baBuf));
                Interlocked.Increment(ref m_iRequests);
                Thread.Sleep(m_iDelayMs);
                string[] straReq = strReq.Split(' ');
                string strReply;
                if (straReq.Length > 1 && straReq[0] == "GET")
                {
                    string strPage = straReq[1].Split(new[] { "%0D%0A", "?" }, StringSplitOptions.None)[0];
                    strReply = "HTTP/1.1 200 OK\r\nContent-Type: text/html\r\n\r\n<html><body>" + strPage + "</body></html>";
                }
                else
                {
                    strReply = "HTTP/1.1 400 Bad Request\r\n\r\n";
                }
                sClient.Send(Encoding.UTF8.GetBytes(strReply));
                sClient.Shutdown(SocketShutdown.Send);
                while (sClient.Receive(baBuf) > 0)
                {
                }
            }
            catch (SocketException)
            {
            }
            finally
            {
                sClient.Close();
            }
        }
    }
}
