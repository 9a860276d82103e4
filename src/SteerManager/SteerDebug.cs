/*
 * Static logging wrapper: Log, LogFormat and LogWarningFormat have empty bodies and do nothing,
 * while LogErrorFormat forwards its format and arguments to Unity's Debug.LogErrorFormat.
 */
using UnityEngine;

namespace SteerManager
{
    class SteerDebug
    {
        public SteerDebug()
        {

        }
        public static void Log(string format)
        {
        }

        public static void LogFormat(string format, params object[] args)
        {
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Debug.LogErrorFormat(format, args);
        }
    }
}
