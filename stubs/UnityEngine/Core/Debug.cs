// Stand-in for Unity's Debug and Application: logs print to the console and reach logMessageReceived.
using System;
using StandIn;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.WriteLog(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Engine.WriteLog(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Engine.WriteLog(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            Engine.WriteLog(LogType.Exception, exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform
        {
            get { return Engine.Platform; }
        }

        public static bool isEditor
        {
            get { return Engine.IsEditor; }
        }

        /// <summary>
        /// This is always true here, whereas Unity returns false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying
        {
            get { return true; }
        }

        public static void OpenURL(string url)
        {
            Engine.OpenedUrls.Add(url);
        }

        internal static void RaiseLog(string condition, LogType type)
        {
            var handler = logMessageReceived;
            if (handler != null)
            {
                // The stack trace is always passed empty here, where Unity normally passes the
                // logged call's stack trace.
                handler(condition, "", type);
            }
        }

        internal static void ClearLogHandlers()
        {
            logMessageReceived = null;
        }
    }
}
