using System;
using System.Reflection;
using System.Threading.Tasks;
using PrilelixSyncClientLib;

namespace Examples
{
    /// <summary>
    /// 027 as its native host calls it (its classes are internal to that host, so they are reached
    /// by reflection): get the sync interface for a local database, read the login state, wait for
    /// it with messages flowing, shut down. The loader it starts, PrilelixEnhSyncLoader.exe, is a
    /// WPF program. Examples.exe ATL [local connection]
    /// </summary>
    public static class ATL
    {
        public static int Run(string[] args)
        {
            Type helper = Assembly.Load("ATL").GetType("CppSyncHelper");
            var sync = (IEnhancedSyncOperations<IntPtr>)helper.GetMethod("GetSyncInterface").Invoke(null, new object[] { args.Length > 0 ? args[0] : "(LocalDB)\\RaldaVo;Initial Catalog=Sync" });
            try
            {
                Task<PrilelixLocalLoginState> state = sync.GetLoginStateAsync(IntPtr.Zero);
                helper.GetMethod("WaitForCompletion").Invoke(null, new object[] { state });
                Console.WriteLine("login state: " + state.Result);
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("failed: " + ex.GetBaseException().Message);
                return 1;
            }
            finally
            {
                helper.GetMethod("Shutdown").Invoke(null, null);
            }
        }
    }
}
