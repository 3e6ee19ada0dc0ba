using System;
using System.Diagnostics;
using System.Threading;

namespace Tests
{
    public static class Wait
    {
        /// <summary>
        /// Waits until the condition holds, for 20 seconds at most; false when it never did.
        /// </summary>
        public static bool Until(Func<bool> condition)
        {
            var stopwatch = Stopwatch.StartNew();
            while (!condition())
            {
                if (stopwatch.Elapsed > TimeSpan.FromSeconds(20))
                {
                    return false;
                }

                Thread.Sleep(100);
            }

            return true;
        }
    }
}
