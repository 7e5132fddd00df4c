// Stand-in for Unity's Debug and its logger: messages go to standard output while Debug.unityLogger.logEnabled.
using System;

namespace UnityEngine
{
    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
    }

    public static class Debug
    {
        public static ILogger unityLogger { get; } = new Logger();

        private static void Write(string prefix, object message)
        {
            if (unityLogger.logEnabled)
            {
                Console.WriteLine(prefix + (message ?? "Null"));
            }
        }

        private static void WriteFormat(string prefix, string format, object[] args)
        {
            if (unityLogger.logEnabled)
            {
                Write(prefix, args == null || args.Length == 0 ? format : string.Format(format, args));
            }
        }

        public static void Log(object message)
        {
            Write("", message);
        }

        public static void LogWarning(object message)
        {
            Write("[warning] ", message);
        }

        /// <summary>
        /// The context is ignored here, whereas Unity uses it to link the message to that object in
        /// the Console.
        /// </summary>
        public static void LogError(object message, Object context)
        {
            Write("[error] ", message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            WriteFormat("", format, args);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            WriteFormat("[error] ", format, args);
        }
    }
}
