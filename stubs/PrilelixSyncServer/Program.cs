/*
 * Stand-in for the master sync web server, which is outside the tree. It serves a folder of
 * client files on an HTTP prefix such as http://127.0.0.1:8080/:
 *   GET /API/PrilelixSync/TestConnection                     {"_Error":null}
 *   GET /Client/NetCore3.1/ClientManifest.json               the manifest of the folder's files,
 *       each with its size, time and SHA-256 as read now; the ManifestID follows from those
 *   GET /Client/NetCore3.1/ClientBinaries/<name>.binary      a file (also <name>.bkgnd.binary)
 * Usage: PrilelixSyncServer.exe <prefix> <folder>. It prints "Listening on <prefix>" and serves
 * until it is stopped.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using PrilelixSyncClientLib;

namespace PrilelixSyncServer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string prefix = args[0].TrimEnd('/') + "/";
            string folder = Path.GetFullPath(args[1]);
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Listening on " + prefix);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Serve(context, folder);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private static void Serve(HttpListenerContext context, string folder)
        {
            string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
            string root = ClientManifest.ClientUrlRoot + ClientManifest.ClientBinariesUrlRoot + "/";
            if (path.Equals("/API/PrilelixSync/TestConnection", StringComparison.OrdinalIgnoreCase))
            {
                Send(context, Encoding.UTF8.GetBytes("{\"_Error\":null}"));
            }
            else if (path.Equals(ClientManifest.ClientUrlRoot + ClientManifest.ClientManifestUrlName, StringComparison.OrdinalIgnoreCase))
            {
                Send(context, Encoding.UTF8.GetBytes(JObject.FromObject(MakeManifest(folder)).ToString()));
            }
            else if (path.StartsWith(root, StringComparison.OrdinalIgnoreCase) && path.EndsWith(ClientManifest.ClientBinaryUrlExtension, StringComparison.OrdinalIgnoreCase))
            {
                string name = path.Substring(root.Length, path.Length - root.Length - ClientManifest.ClientBinaryUrlExtension.Length);
                if (name.EndsWith(ClientManifest.ClientBackgroundUrlExtension, StringComparison.OrdinalIgnoreCase))
                {
                    name = name.Substring(0, name.Length - ClientManifest.ClientBackgroundUrlExtension.Length);
                }
                string file = Path.GetFullPath(Path.Combine(folder, name));
                if (file.StartsWith(folder + Path.DirectorySeparatorChar) && File.Exists(file))
                {
                    Send(context, File.ReadAllBytes(file));
                    return;
                }
                context.Response.StatusCode = 404;
            }
            else
            {
                context.Response.StatusCode = 404;
            }
        }

        private static ClientManifest MakeManifest(string folder)
        {
            var manifest = new ClientManifest();
            var id = new StringBuilder();
            using (SHA256 sha = SHA256.Create())
            {
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    string name = file.Substring(folder.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
                    var props = new ClientManifest.FileProperties
                    {
                        Size = new FileInfo(file).Length,
                        LastModified = File.GetLastWriteTime(file),
                        Sha256 = sha.ComputeHash(File.ReadAllBytes(file)),
                    };
                    manifest.Files.Add(name, props);
                    id.Append(name).Append(props.Size).Append(Convert.ToBase64String(props.Sha256));
                }
                manifest.ManifestID = new Guid(sha.ComputeHash(Encoding.UTF8.GetBytes(id.ToString())).Take(16).ToArray());
            }
            return manifest;
        }

        private static void Send(HttpListenerContext context, byte[] body)
        {
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
