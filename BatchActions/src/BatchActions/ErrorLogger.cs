/*
 * Appends timestamped log lines to a file in the data folder. Every public entry point ends in
 * Write, which serializes appends with one lock so that lines from different threads of this
 * process never interleave. Exceptions are written with their full ToString text at Error level.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace BatchActions
{
    /// <summary>
    /// The program's log: one line an entry, appended to application.log in the program's data
    /// folder.
    /// </summary>
    public static class ErrorLogger
    {
        private static readonly object syncRoot = new object();

        /// <summary>
        /// Keys are the exception type's full name joined to its message; the set only grows for
        /// the life of the process.
        /// </summary>
        private static readonly HashSet<string> loadedExceptions = new HashSet<string>();

        public static string LogFilePath => Path.Combine(ApplicationOptions.DataFolder, "application.log");

        /// <summary>
        /// Logs an exception the first time its type and message are seen in this process.
        /// </summary>
        public static void AddManagedExceptionIfNotLoaded(Exception exception)
        {
            lock (syncRoot)
            {
                // HashSet.Add returns false for a key already present, so a repeated exception
                // returns here. The lock is released before logging because Write takes the same
                // lock.
                if (!loadedExceptions.Add(exception.GetType().FullName + exception.Message))
                {
                    return;
                }
            }

            Log(exception);
        }

        public static void Debug(string message, DebugLevel level, bool flush)
        {
            Log(message, level, flush);
        }

        public static void Log(Exception exception)
        {
            Write(DebugLevel.Error, exception.ToString());
        }

        public static void Log(string message, DebugLevel level, bool flush)
        {
            Write(level, message);
        }

        public static void LogError(Exception exception, bool flush)
        {
            Log(exception);
        }

        public static void LogError(string message)
        {
            Write(DebugLevel.Error, message);
        }

        public static void LogException(Exception exception, bool flush)
        {
            Log(exception);
        }

        public static void LogException(Exception exception)
        {
            Log(exception);
        }

        private static void Write(DebugLevel level, string message)
        {
            lock (syncRoot)
            {
                // Creates the folder when it is missing and does nothing when it exists, so the
                // append cannot fail on a missing folder.
                Directory.CreateDirectory(ApplicationOptions.DataFolder);
                // Each line holds the UTC time in the universal sortable "u" format, the level's
                // enum name and the message. The invariant culture keeps this layout the same
                // whatever the user's locale.
                File.AppendAllText(LogFilePath, string.Format(CultureInfo.InvariantCulture, "{0:u} {1}: {2}{3}", DateTime.UtcNow, level, message, Environment.NewLine));
            }
        }
    }
}
