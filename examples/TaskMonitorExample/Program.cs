/*
 * Each Run builds a TaskMonitor and hooks started, exception and finished callbacks that print
 * with the run's name. It then hands the monitor the request plus a success and a failure handler.
 * Finally it blocks the main thread on an event that only the finished callback sets, so the three
 * runs go one after another.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FireForgert.Responses;
using FireForgert.TaskMonitor;

namespace TaskMonitorExample
{
    // Runs three requests through TaskMonitor (one succeeds, one fails, one throws) and prints what each callback received.
    public static class Program
    {
        public static void Main(string[] args)
        {
            Run("success", () => Task.FromResult(Response<int>.SuccessedWith(42)));
            Run("failure", () => Task.FromResult(new Response<int>(new Error("Sign not found"))));
            // The lambda throws when it is called, instead of returning a faulted task.
            Run("exception", () => throw new InvalidOperationException("Server unreachable"));
        }

        private static void Run(string name, Func<Task<Response<int>>> request)
        {
            var finished = new ManualResetEventSlim();
            TaskMonitor.Build()
                .WhenStarted(() => Console.WriteLine($"{name}: started"))
                .WhenException(e => Console.WriteLine($"{name}: exception - {e.Message}"))
                .WhenFinished(() => { Console.WriteLine($"{name}: finished"); finished.Set(); })
                .ExecuteTaskAsync(request,
                    data => Console.WriteLine($"{name}: success - data {data}"),
                    response => Console.WriteLine($"{name}: failure - {response.Error.Message}"));
            finished.Wait();
        }
    }
}
