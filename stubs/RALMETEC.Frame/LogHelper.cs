// Stand-in for the host frame that loads the plug-in: its log, written to Trace.
using System;
using System.Diagnostics;

namespace RALMETEC.Frame.Utils
{
    /// <summary>
    /// 日志
    /// </summary>
    public static class LogHelper
    {
        public static void Debug(string message)
        {
            Trace.WriteLine(message, "DEBUG");
        }

        public static void Info(string message)
        {
            Trace.WriteLine(message, "INFO");
        }

        public static void Error(Exception ex)
        {
            Trace.WriteLine(ex.ToString(), "ERROR");
        }
    }
}
