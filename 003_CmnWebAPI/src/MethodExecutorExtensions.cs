using Newtonsoft.Json.Linq;

namespace CmnWebAPI
{
    public static class MethodExecutorExtensions
    {
        /// <summary>
        /// Sends the input as JSON, throws the far side's exception when Error is set, and reads
        /// the output back into TOut.
        /// </summary>
        public static TOut ExecuteMethod<TIn, TOut>(this IMethodExecutor executor, string methodName, TIn input)
        {
            OutputWrapper<JObject> output = executor.ExecuteMethod(methodName, JObject.FromObject(input));
            if (output.Error != null)
            {
                throw output.Error.ToException();
            }
            return output.Output.ToObject<TOut>();
        }
    }
}
