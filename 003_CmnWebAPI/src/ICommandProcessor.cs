/*
 * Declares sync and async calls that map a command byte array, with an offset and count, to bytes.
 */
using System.Threading.Tasks;

namespace CmnWebAPI
{
    public interface ICommandProcessor
    {
        byte[] ProcessCommand(byte[] cmd, int offset = 0, int count = -1);
        Task<byte[]> ProcessCommandAsync(byte[] cmd, int offset = 0, int count = -1);
    }
}
