/*
 * Declares sync and async calls that run a method named by string on JSON parameters and return a
 * wrapped JSON result.
 */
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace CmnWebAPI
{
    public interface IMethodExecutor
    {
        OutputWrapper<JObject> ExecuteMethod(string methodName, JObject inputParams);
        Task<OutputWrapper<JObject>> ExecuteMethodAsync(string methodName, JObject inputParams);
    }
}
