/*
 * The device's web transfer server is run by the host program; it sets IpAddress to the address
 * where the server listens, and the file explorer shows it.
 */
namespace PelneRix.WebServer
{
    public static class CustomHttpListener
    {
        public static string IpAddress { get; set; } = "";
    }
}
