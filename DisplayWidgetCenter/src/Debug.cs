/*
 * Writes a trace line prefixed with the calling method's name, read from the stack.
 */
using System.Diagnostics;

namespace DisplayWidgetCenter
{
    static class Debug
    {
        public static void Log(string log)
        {
            string name = new StackTrace().GetFrame(1).GetMethod().Name;
            Trace.WriteLine(string.Format("[DisplayWidgetCenter::{0}] {1}", name, log));
        }
    }
}
