/*
 * Writes a trace line tagged with the name of the method that called Log, read one frame up the
 * stack.
 */
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace DisplayWidgetCenter
{ 
    static class Debug
    {
        public static void Log(string log)
        {
            StackTrace stackTrace = new StackTrace();
            // Frame 0 is Log itself, so frame 1 is its caller.
            StackFrame frame = stackTrace.GetFrame(1);
            MethodBase method = frame.GetMethod();

            string methodName = method.Name;
            
            Trace.WriteLine(string.Format("[DisplayWidgetCenter::{0}] {1}", methodName, log));
        }
    }
}
