/*
 * Writes trace messages tagged with the calling method's name, read from the stack frame one level
 * up.
 */
using System.Diagnostics;

namespace DisplayWidgetCenter
{
    static class Debug
    {
        public static void Log(string log)
        {
            string functionName = new StackTrace().GetFrame(1).GetMethod().Name;
            Trace.WriteLine($"[DisplayWidgetCenter::{functionName}] " + log);
        }
    }
}
