using System;
using System.IO;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager
{
    public static class AppDirectories
    {
        /// <summary>
        /// The program's folder for temporary files, made on first use.
        /// </summary>
        public static string TemporaryDirectory => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Daldevel")).FullName;
    }

    /// <summary>
    /// Runs work for the user interface: at once, or later on a worker when asked to run async.
    /// </summary>
    public static class MainThreadDispatcher
    {
        public static void Invoke(Action action, bool async)
        {
            if (async)
            {
                Task.Run(action);
            }
            else
            {
                action();
            }
        }
    }
}
