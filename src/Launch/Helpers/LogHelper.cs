using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Civilization.Launch.Helpers
{
    /// <summary>
    /// Writes log lines through Debug; the parts of a line are joined as they are. While bShowLog is
    /// set (the in-game log display is on), every line is also kept in the list of its level, which
    /// the log panel shows.
    /// </summary>
    public static class LogHelper
    {
        public static bool bShowLog = false;

        public static List<string> NormalLogList = new List<string>();
        public static List<string> WarningLogList = new List<string>();
        public static List<string> ErrorLogList = new List<string>();

        private static string Join(object[] args)
        {
            if (args == null)
                return string.Empty;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < args.Length; i++)
            {
                sb.Append(args[i]);
            }
            return sb.ToString();
        }

        public static void Log(params object[] args)
        {
            string line = Join(args);
            Debug.Log(line);
            if (bShowLog)
                NormalLogList.Add(line);
        }

        public static void LogWarning(params object[] args)
        {
            string line = Join(args);
            Debug.LogWarning(line);
            if (bShowLog)
                WarningLogList.Add(line);
        }

        public static void LogError(params object[] args)
        {
            string line = Join(args);
            Debug.LogError(line);
            if (bShowLog)
                ErrorLogList.Add(line);
        }
    }
}
