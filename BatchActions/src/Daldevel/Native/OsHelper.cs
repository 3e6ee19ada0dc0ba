using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Daldevel.Native
{
    public static class OsHelper
    {
        public static bool IsMac()
        {
            return RuntimeInformation.IsOSPlatform(OSPlatform.OSX);
        }
    }

    /// <summary>
    /// Builds the argument text of a program's command line.
    /// </summary>
    public class ProcessArgumentBuilder
    {
        private readonly List<string> arguments = new List<string>();

        public ProcessArgumentBuilder(string arguments)
        {
            if (!string.IsNullOrEmpty(arguments))
            {
                this.arguments.Add(arguments);
            }
        }

        /// <summary>
        /// Puts the value in double quotes, with its own quotes and backslashes escaped.
        /// </summary>
        public static string QuoteString(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        public void AddSwitch(string name)
        {
            this.arguments.Add(name);
        }

        public void AddSwitchAndValue(string name, string value)
        {
            this.arguments.Add(name + " " + value);
        }

        public override string ToString()
        {
            return string.Join(" ", this.arguments);
        }
    }
}
