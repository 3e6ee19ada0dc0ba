/*
 * Times named blocks of work with a Stopwatch and writes the elapsed milliseconds to the log when
 * the block is disposed. Group, StartNew and TraceBlock all return the same kind of Block, so
 * callers wrap work in a using statement and the timing covers everything from the call to
 * Dispose.
 */
using System;
using System.Diagnostics;
using BatchActions;

namespace Daldevel.RemoteDesktopManager.Business
{
    public enum DebugLevel
    {
        Verbose,
        Info,
        Error
    }

    public enum ProfilerLevel
    {
        Normal,
        Advance
    }

    /// <summary>
    /// Times blocks of work: each block, when disposed, writes its name and duration to the log.
    /// </summary>
    public static class Profiler
    {
        /// <summary>
        /// Passes straight to string.Format, so a format with more placeholders than arguments
        /// throws FormatException.
        /// </summary>
        public static string FormatMessage(string format, params object[] args)
        {
            return string.Format(format, args);
        }

        public static IDisposable Group(string name, bool enabled, ProfilerLevel level)
        {
            return StartNew(name, enabled, level);
        }

        public static IDisposable StartNew(string name, bool enabled, ProfilerLevel level)
        {
            return new Block(name, enabled, level);
        }

        public static IDisposable TraceBlock(string name, bool enabled, ProfilerLevel level)
        {
            return StartNew(name, enabled, level);
        }

        private sealed class Block : IDisposable
        {
            private readonly bool enabled;

            private readonly ProfilerLevel level;

            private readonly string name;

            /// <summary>
            /// Starts at construction; ElapsedMilliseconds is whole milliseconds, so a block named
            /// Load at Normal that ran 1.2 s logs "Load (Normal): 1200 ms".
            /// </summary>
            private readonly Stopwatch stopwatch = Stopwatch.StartNew();

            public Block(string name, bool enabled, ProfilerLevel level)
            {
                this.name = name;
                this.enabled = enabled;
                this.level = level;
            }

            public void Dispose()
            {
                // A disabled block still measures but writes nothing; Dispose keeps no flag, so
                // each call to it logs again.
                if (this.enabled)
                {
                    ErrorLogger.Log(FormatMessage("{0} ({1}): {2} ms", this.name, this.level, this.stopwatch.ElapsedMilliseconds), DebugLevel.Verbose, false);
                }
            }
        }
    }
}
