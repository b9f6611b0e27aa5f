using System;
using System.IO;
using Civilization.Launch;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.Tools
{
    /// <summary>
    /// Writes the frame rate once a second, when the FPS writing setting is on: to Fps.Log in the
    /// log folder and, if asked, to the client log.
    /// </summary>
    public class FPSLogSystem
    {
        private static FPSLogSystem mInstance;
        public static FPSLogSystem Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new FPSLogSystem();
                }
                return mInstance;
            }
        }

        private string mstrFile;
        private bool mbToLog;

        /// <summary>
        /// A new session starts an empty file.
        /// </summary>
        public void Init(bool bToFile, bool bToLog)
        {
            mbToLog = bToLog;
            mstrFile = null;
            if (!bToFile)
            {
                return;
            }
            try
            {
                string strPath = LaunchInfo.LogPath();
                Directory.CreateDirectory(strPath);
                mstrFile = strPath + "Fps.Log";
                File.WriteAllText(mstrFile, string.Empty);
            }
            catch (Exception e)
            {
                mstrFile = null;
                LogHelper.LogError("FPSLogSystem.Init " + e.Message);
            }
        }

        public void LogFPS(int fps)
        {
            string line = DateTime.Now.ToString("MM-dd HH:mm:ss") + " FPS:" + fps;
            if (mstrFile != null)
            {
                File.AppendAllText(mstrFile, line + Environment.NewLine);
            }
            if (mbToLog)
            {
                LogHelper.Log(line);
            }
        }
    }
}
