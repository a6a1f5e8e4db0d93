/*
 * Tests the internal classes of the ATL assembly through reflection. These are the static
 * CppSyncHelper, which hands out cached sync clients and waits on tasks, and the Loader, which
 * resolves assemblies from a folder it is given. Tests undo the shared state they touch: log4net
 * configuration, the cached client, or the AssemblyResolve handler.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using PrilelixSyncClientLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 027's classes are internal, called from a native host: they are reached by reflection here.
    /// </summary>
    [Collection("Libraries")]
    public class ATLTests
    {
        /// <summary>
        /// Loaded once by name for all tests. Types and members are looked up by string, so a
        /// rename in that assembly shows up only as a failure at run time.
        /// </summary>
        static readonly Assembly Atl = Assembly.Load("ATL");

        static object CallHelper(string method, params object[] args)
        {
            return Atl.GetType("CppSyncHelper").GetMethod(method).Invoke(null, args);
        }

        [Fact]
        public void GetSyncInterfaceKeepsOneClientPerConnectionUntilShutdown()
        {
            try
            {
                // Connection strings that differ only in letter case get the same client object,
                // and a different catalog gets a new one. After Shutdown the private static
                // m_SyncClient field is null.
                var first = (IEnhancedSyncOperations<IntPtr>)CallHelper("GetSyncInterface", "(LocalDB)\\RaldaVo;Initial Catalog=A");
                Assert.IsType<EnhancedSyncClient_HWND>(first);
                Assert.Same(first, CallHelper("GetSyncInterface", "(localdb)\\raldavo;initial catalog=a"));
                var second = CallHelper("GetSyncInterface", "(LocalDB)\\RaldaVo;Initial Catalog=B");
                Assert.NotSame(first, second);
                CallHelper("Shutdown");
                Assert.Null(Atl.GetType("CppSyncHelper").GetField("m_SyncClient", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
            }
            finally
            {
                // Resets the ATL assembly's log4net configuration so it does not carry into other
                // tests.
                log4net.LogManager.ResetConfiguration(Atl);
            }
        }

        [Fact]
        public void WaitForCompletionReturnsOnceTheTaskHasEnded()
        {
            // Longer than the 1000 ms managed wait that follows the native one
            var task = Task.Delay(1500);
            // The call must block until the 1500 ms task has finished, which IsCompleted then
            // confirms.
            CallHelper("WaitForCompletion", task);
            Assert.True(task.IsCompleted);
        }

        [Fact]
        public void LoaderResolvesAssembliesFromItsFolder()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ATLTests" + Guid.NewGuid().ToString("N"))).FullName;
            var loaderType = Atl.GetType("Loader");
            // The loader searches the temp folder. ResolveAssembly is then called directly with a
            // null sender, so no real load failure is needed.
            var loader = Activator.CreateInstance(loaderType, folder);
            try
            {
                File.Copy(typeof(ConstDef.Str).Assembly.Location, Path.Combine(folder, "ConstDef.dll"));
                var resolve = loaderType.GetMethod("ResolveAssembly");
                // A full display name finds the ConstDef.dll copied into the folder. A name with
                // no file there gives null, which lets other resolvers try.
                var loaded = (Assembly)resolve.Invoke(loader, new object[] { null, new ResolveEventArgs("ConstDef, Version=1.0.0.0, Culture=neutral") });
                Assert.NotNull(loaded.GetType("ConstDef.Str"));
                Assert.Null(resolve.Invoke(loader, new object[] { null, new ResolveEventArgs("Missing") }));
            }
            finally
            {
                // Removes a ResolveAssembly delegate bound to this loader from the AssemblyResolve
                // event, so the loader does not serve later loads. Delegates are compared by
                // target and method, and removing one that was never added does nothing.
                AppDomain.CurrentDomain.AssemblyResolve -= (ResolveEventHandler)Delegate.CreateDelegate(typeof(ResolveEventHandler), loader, "ResolveAssembly");
                Directory.Delete(folder, true);
            }
        }
    }
}
