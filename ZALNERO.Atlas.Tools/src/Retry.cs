using System;
using System.Diagnostics;
using System.Threading;

namespace ZALNERO.Atlas.Tools
{
    /// <summary>
    /// Runs an action again and again until it succeeds or the time runs out; then the last
    /// failure is thrown.
    /// </summary>
    public static class Retry
    {
        public static void Do(Action action, TimeSpan timeout, int retryIntervalMilliseconds)
        {
            Do<object>(() =>
            {
                action();
                return null;
            }, timeout, retryIntervalMilliseconds);
        }

        public static T Do<T>(Func<T> action, TimeSpan timeout, int retryIntervalMilliseconds)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    return action();
                }
                catch (Exception) when (watch.Elapsed < timeout)
                {
                    Thread.Sleep(retryIntervalMilliseconds);
                }
            }
        }
    }
}
