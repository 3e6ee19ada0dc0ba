/*
 * Outcome of a console launch: started process, caught exception, success flag.
 */
using System;
using System.Diagnostics;

namespace Daldevel.VMware
{
    public class VMwareCallResult
    {
        public Exception Error { get; set; }

        public Process Runtime { get; set; }

        public bool Success { get; set; }
    }
}
