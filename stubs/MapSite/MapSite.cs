// Stand-in for the map web site http://www.mapsite.example/, which can't be reached here. 020 RalteVel
// fetches its loading image from it with WebRequest (Globals.LOADING_GIF_PATH). Register() makes this
// process answer that site's addresses from the files beside this assembly (gpslocator/LoadScreen.gif,
// a plain placeholder), so no request leaves the machine; a file that isn't there fails like a 404.
using System;
using System.IO;
using System.Net;

namespace MapSite
{
    public static class Site
    {
        public const string SITE = "http://www.mapsite.example/";

        public static void Register()
        {
            WebRequest.RegisterPrefix(SITE, new Creator());
        }

        private class Creator : IWebRequestCreate
        {
            public WebRequest Create(Uri uri)
            {
                return new FileRequest(uri);
            }
        }

        private class FileRequest : WebRequest
        {
            private readonly Uri m_Uri;

            public FileRequest(Uri uri)
            {
                m_Uri = uri;
            }

            public override Uri RequestUri => m_Uri;

            public override WebResponse GetResponse()
            {
                // CodeBase, not Location: a test runner may run a shadow copy of this assembly.
                string root = Path.GetDirectoryName(new Uri(typeof(Site).Assembly.CodeBase).LocalPath);
                string path = Path.Combine(root, Uri.UnescapeDataString(m_Uri.AbsolutePath).TrimStart('/'));
                if (!File.Exists(path))
                {
                    throw new WebException("404 Not Found: " + m_Uri, WebExceptionStatus.ProtocolError);
                }
                return new FileResponse(m_Uri, File.ReadAllBytes(path));
            }
        }

        private class FileResponse : WebResponse
        {
            private readonly Uri m_Uri;
            private readonly byte[] m_Content;

            public FileResponse(Uri uri, byte[] content)
            {
                m_Uri = uri;
                m_Content = content;
            }

            public override Uri ResponseUri => m_Uri;
            public override long ContentLength => m_Content.Length;

            public override Stream GetResponseStream()
            {
                return new MemoryStream(m_Content);
            }
        }
    }
}
