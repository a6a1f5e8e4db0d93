/*
 * The serial port that IPSC opens for each exchange: the framework's SerialPort, under the name
 * IPSC uses for it.
 */
using System.IO.Ports;

namespace AldeVan
{
    public class Myport : SerialPort
    {
    }
}
