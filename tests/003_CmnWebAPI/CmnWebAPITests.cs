/*
 * Drives CmdProcExecutor over a NamedPipeClient twice: once against a pipe nobody serves, which
 * must time out, and once against a helper process that answers calls, which must report failures
 * and stay alive while keep-alives arrive.
 */
using System;
using System.Threading;
using CmnWebAPI;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    [Collection("Libraries")]
    public class CmnWebAPITests
    {
        [Fact]
        public void ConnectingToAMissingPipeTimesOut()
        {
            // A Guid in the name keeps runs from finding each other's pipes.
            using (var client = new NamedPipeClient("CmnWebAPITests." + Guid.NewGuid().ToString("N")) { ConnectTimeoutMs = 300 })
            {
                var executor = new CmdProcExecutor(client);
                Assert.Throws<TimeoutException>(() => executor.ExecuteMethod<JObject, JObject>("KeepAlive", new JObject()));
            }
        }

        [Fact]
        public void UnknownMethodsFailOnTheFarSideAndKeepAlivesHoldTheHostOpen()
        {
            var pipeName = "CmnWebAPITests." + Guid.NewGuid().ToString("N");
            var helper = StandIns.StartHelper(pipeName);
            try
            {
                using (var client = new NamedPipeClient(pipeName) { ConnectTimeoutMs = 10000 })
                {
                    var executor = new CmdProcExecutor(client);
                    var ex = Assert.Throws<Exception>(() => executor.ExecuteMethod<JObject, JObject>("NoSuchMethod", new JObject()));
                    Assert.Equal("Unknown method name \"NoSuchMethod\"", ex.Message);

                    var pid = executor.ExecuteMethod<JObject, JObject>("GetProcessID", new JObject());
                    Assert.Equal(helper.Id, (int)pid["_returnValue_"]);

                    // Six keep-alives 400 ms apart span about 2.4 s, more than the 1 s timeout, so
                    // the host stays up only because each one arrives in time; once the client is
                    // disposed it must exit on its own.
                    executor.ExecuteMethod<JObject, JObject>("SetKeepAliveTimeout", new JObject { ["seconds"] = 1 });
                    for (int i = 0; i < 6; i++)
                    {
                        executor.ExecuteMethod<JObject, JObject>("KeepAlive", new JObject());
                        Thread.Sleep(400);
                    }
                    Assert.False(helper.HasExited);
                }
                // Mono may hold a program's exit for up to a minute while an idle thread-pool worker stays parked.
                Assert.True(helper.WaitForExit(90000));
            }
            finally
            {
                // Runs even when an assertion fails, so no helper process outlives the test.
                StandIns.Stop(helper);
            }
        }
    }
}
