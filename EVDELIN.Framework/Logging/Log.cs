/*
 * Static logging front end that forwards each call to one ILog, taken from the Spring application
 * context under the name "ILog". GetSource builds a "Type.Method" label from the call stack, for
 * use as the source argument.
 */
using Spring.Context.Support; //ContextRegistry()
using System.Diagnostics;

namespace EVDELIN.Framework.Logging
{
    public class Log
    {

        private static ILog log;

        /// <summary>
        /// Runs once, before the first use of any Log member; if the context lookup fails, every
        /// later use of Log throws a TypeInitializationException.
        /// </summary>
        static Log()
        {
            log = (ILog)ContextRegistry.GetContext().GetObject("ILog");
        }

        public static string GetSource()
        {
            // Depth 2 skips this overload and the one it calls, so the label names the method that
            // called GetSource().
            return GetSource(2);
        }

        public static string GetSource(int stackFrameDepth)
        {
            // Frame 0 is this method and depth 1 is its direct caller; the label is the
            // DeclaringType, then ".", then the method name.
            StackTrace stackTrace = new StackTrace();
            StackFrame sf = stackTrace.GetFrame(stackFrameDepth);
            return sf.GetMethod().DeclaringType + "." + sf.GetMethod().Name;
        }

        public static void Debug(string source, string message)
        {
            log.Debug(source, message);
        }
        public static void Debug(string source, string message, params object[] args)
        {
            log.Debug(source, message, args);
        }
        public static void Error(string source, string message)
        {
            log.Error(source, message);
        }
        public static void Error(string source, string message, params object[] args)
        {
            log.Error(source, message, args);
        }
        public static void Fatal(string source, string message)
        {
            log.Fatal(source, message);
        }
        public static void Fatal(string source, string message, params object[] args)
        {
            log.Fatal(source, message, args);
        }
        public static void Info(string source, string message)
        {
            log.Info(source, message);
        }
        public static void Info(string source, string message, params object[] args)
        {
            log.Info(source, message, args);
        }
        public static void Warn(string source, string message)
        {
            log.Warn(source, message);
        }

        public static void Warn(string source, string message, params object[] args)
        {
            log.Warn(source, message, args);
        }

    }

}
