using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CmnWebAPI
{
    /// <summary>
    /// Turns a command processor into a method executor, the counterpart of ExecutorCmdProc: the
    /// method name and input go out as the UTF-8 JSON of an InputWrapper, and the answer is read
    /// as an OutputWrapper.
    /// </summary>
    public class CmdProcExecutor : IMethodExecutor
    {
        private ICommandProcessor m_CmdProc;

        public CmdProcExecutor(ICommandProcessor cmdProc)
        {
            m_CmdProc = cmdProc;
        }

        public OutputWrapper<JObject> ExecuteMethod(string methodName, JObject inputParams)
        {
            return Decode(m_CmdProc.ProcessCommand(Encode(methodName, inputParams)));
        }

        public async Task<OutputWrapper<JObject>> ExecuteMethodAsync(string methodName, JObject inputParams)
        {
            return Decode(await m_CmdProc.ProcessCommandAsync(Encode(methodName, inputParams)));
        }

        private static byte[] Encode(string methodName, JObject inputParams)
        {
            var input = new InputWrapper<JObject> { MethodName = methodName, Input = inputParams };
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(input));
        }

        private static OutputWrapper<JObject> Decode(byte[] output)
        {
            return JsonConvert.DeserializeObject<OutputWrapper<JObject>>(Encoding.UTF8.GetString(output));
        }
    }
}
