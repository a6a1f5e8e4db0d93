using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CmnWebAPI
{
    /// <summary>
    /// Turns a method executor into a command processor: a command is the UTF-8 JSON of an
    /// InputWrapper, and the answer the UTF-8 JSON of the OutputWrapper that the executor returns.
    /// </summary>
    public class ExecutorCmdProc : ICommandProcessor
    {
        private IMethodExecutor m_Executor;

        public ExecutorCmdProc(IMethodExecutor executor)
        {
            m_Executor = executor;
        }

        public byte[] ProcessCommand(byte[] cmd, int offset = 0, int count = -1)
        {
            InputWrapper<JObject> input = Decode(cmd, offset, count);
            return Encode(m_Executor.ExecuteMethod(input.MethodName, input.Input));
        }

        public async Task<byte[]> ProcessCommandAsync(byte[] cmd, int offset = 0, int count = -1)
        {
            InputWrapper<JObject> input = Decode(cmd, offset, count);
            return Encode(await m_Executor.ExecuteMethodAsync(input.MethodName, input.Input));
        }

        private static InputWrapper<JObject> Decode(byte[] cmd, int offset, int count)
        {
            if (count < 0)
            {
                count = cmd.Length - offset;
            }
            return JsonConvert.DeserializeObject<InputWrapper<JObject>>(Encoding.UTF8.GetString(cmd, offset, count));
        }

        private static byte[] Encode(OutputWrapper<JObject> output)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(output));
        }
    }
}
