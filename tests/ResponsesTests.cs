/*
 * Checks the order in which TaskMonitor fires its hooks and where each kind of outcome goes:
 * success data, an Error response, or a thrown exception. The helper records every callback as a
 * string. ExecuteTaskAsync is not awaited, so the helper waits on a TaskCompletionSource that only
 * the finished hook completes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FireForgert.Responses;
using FireForgert.TaskMonitor;
using Xunit;

namespace SpeedLimit.Tests
{
    public class ResponsesTests
    {
        // successAsTask: through the overload that takes an input and the success callback as a task
        private static async Task<List<string>> Monitor(Func<Task<Response<string>>> request, bool successAsTask = false)
        {
            var calls = new List<string>();
            // If the finish hook never runs, the wait below times out after ten seconds with a
            // TimeoutException instead of hanging.
            var finished = new TaskCompletionSource();
            var monitor = TaskMonitor.Build()
                .WhenStarted(() => calls.Add("start"))
                .WhenException(e => calls.Add("exception " + e.Message))
                .WhenFinished(() => { calls.Add("finish"); finished.SetResult(); });
            if (successAsTask)
                monitor.ExecuteTaskAsync("id", _ => request(), Task.FromResult<Action<string>>(data => calls.Add("success " + data)), response => calls.Add("failure " + response.Error.Message));
            else
                monitor.ExecuteTaskAsync(request, data => calls.Add("success " + data), response => calls.Add("failure " + response.Error.Message));
            // The list holds the hooks in the order they fired, and the tests compare that order
            // exactly.
            await finished.Task.WaitAsync(TimeSpan.FromSeconds(10));
            return calls;
        }

        [Fact]
        public async Task TaskMonitor_HandsSuccessDataAndRecordsElapsedTime()
        {
            var response = Response<string>.SuccessedWith("sign");
            var calls = await Monitor(async () => { await Task.Delay(30); return response; });
            Assert.Equal(new[] { "start", "success sign", "finish" }, calls);
            // The monitor writes the elapsed time onto the same response instance the request
            // returned, which is why it can be read here afterwards.
            Assert.True(response.Elapsed >= 0.02);
        }

        [Fact]
        public async Task TaskMonitor_HandsFailedResponseToFailureCallback()
        {
            // A response built from an Error is routed to the failure callback, with the error's
            // message.
            var calls = await Monitor(() => Task.FromResult(new Response<string>(new Error("not found"))));
            Assert.Equal(new[] { "start", "failure not found", "finish" }, calls);
        }

        [Fact]
        public async Task TaskMonitor_HandsExceptionToExceptionHook()
        {
            // The request throws synchronously instead of returning a faulted task. The exception
            // still reaches the hook and finish still runs, while neither data callback fires.
            var calls = await Monitor(() => throw new InvalidOperationException("offline"));
            Assert.Equal(new[] { "start", "exception offline", "finish" }, calls);
        }

        [Fact]
        public async Task TaskMonitor_SuccessCallbackAsTask_GetsTheDataAndExceptionsReachTheHook()
        {
            Assert.Equal(new[] { "start", "success sign", "finish" }, await Monitor(() => Task.FromResult(Response<string>.SuccessedWith("sign")), true));
            // With the task-wrapped success callback, a thrown request is still routed to the
            // exception hook.
            Assert.Equal(new[] { "start", "exception offline", "finish" }, await Monitor(() => throw new InvalidOperationException("offline"), true));
        }
    }
}
