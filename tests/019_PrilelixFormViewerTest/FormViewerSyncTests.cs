/*
 * Exercises the busy state that RunWhenIdleAsync, RunIfNotBusyAsync and IsRequestPending keep for
 * one object. While a RunWhenIdleAsync call is in flight, RunIfNotBusyAsync is refused without
 * running its delegate, and a second RunWhenIdleAsync waits its turn. A delegate that throws does
 * not leave the object busy.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PrilelixFormViewer.Common.Extensions;
using Xunit;

namespace Tests
{
    // How the viewer's pipe loop serialises its calls on the FormDocker (FormDocker itself needs WPF).
    [Collection("Libraries")]
    public class FormViewerSyncTests
    {
        [Fact]
        public async Task RunIfNotBusyIsRefusedWhileAnotherCallRuns()
        {
            var docker = new object();
            var gate = new TaskCompletionSource<bool>();
            // The gate keeps this call running until SetResult, so the object stays busy for the
            // checks below.
            Task<bool> first = docker.RunWhenIdleAsync(() => gate.Task);
            bool ran = false;

            // A refused call returns false without running its delegate, and IsRequestPending
            // still reports the held call.
            Assert.False(await docker.RunIfNotBusyAsync(() => { ran = true; return Task.CompletedTask; }));
            Assert.False(ran);
            Assert.True(docker.IsRequestPending());

            gate.SetResult(true);
            // The held call returns true once its delegate completes, and the object then accepts
            // RunIfNotBusyAsync again.
            Assert.True(await first);
            Assert.True(await docker.RunIfNotBusyAsync(() => { ran = true; return Task.CompletedTask; }));
            Assert.True(ran);
        }

        [Fact]
        public async Task RunWhenIdleWaitsForTheCallBefore()
        {
            var docker = new object();
            var gate = new TaskCompletionSource<bool>();
            var order = new List<string>();
            Task<bool> first = docker.RunWhenIdleAsync(async () => { order.Add("open"); await gate.Task; order.Add("opened"); });
            // This call starts on a pool thread while the first is still held.
            Task<bool> second = Task.Run(() => docker.RunWhenIdleAsync(() => { lock (order) order.Add("pdf"); return Task.CompletedTask; }));

            // After 200 ms the second call has not finished, so it waits instead of being refused
            // the way RunIfNotBusyAsync is.
            await Task.Delay(200);
            Assert.False(second.IsCompleted);
            gate.SetResult(true);
            await Task.WhenAll(first, second);
            Assert.Equal(new[] { "open", "opened", "pdf" }, order);
        }

        [Fact]
        public async Task FailingCallIsSwallowedAndFreesTheDocker()
        {
            var docker = new object();
            // RunWhenIdleAsync returns false when its delegate throws. RunIfNotBusyAsync still
            // returns true because it was not refused. Afterwards no request is pending.
            Assert.False(await docker.RunWhenIdleAsync(() => throw new InvalidOperationException()));
            Assert.True(await docker.RunIfNotBusyAsync(() => throw new InvalidOperationException()));
            Assert.False(docker.IsRequestPending());
        }
    }
}
