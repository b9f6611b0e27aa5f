/*
 * Writes battle warnings and errors as timestamped lines to one Battle.Log file, which is opened
 * at construction. Each line is a type prefix with the current time, followed by the caller's
 * arguments joined without separators, and is flushed at once. After about 1024 lines the write
 * position jumps back to the start of the file, and later lines overwrite earlier ones. Clear
 * closes the file, and nothing more is written until Init reopens it.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Civilization.GameLogic.Scene.Fight
{
    /// <summary>
    /// 战斗的日志类
    /// </summary>
    public class BattleLogUtils
    {
        private StreamWriter mStreamWtiter;
        private FileStream mfstream;
        int miCurLogLines = 0;
        /// <summary>
        /// Replaced by the iLogLines argument in InitSystem; Init passes 1024.
        /// </summary>
        int miMaxLogLines = 512;
        string strInfo1 = "[Info ";
        string strInfo2 = "[Warn ";
        string strInfo3 = "[Error ";
        string strInfo4 = "]";
        string strTimeFlag = "MM-dd HH:mm:ss";
        /// <summary>
        /// Reused for every timestamp and emptied on each call, so no new builder is made per line.
        /// </summary>
        StringBuilder sb2 = new StringBuilder();
        /// <summary>
        /// The last warning and error texts, set on each write and reset to empty by InitSystem.
        /// </summary>
        string mstrLastWarningContent = string.Empty;
        string mstrLastErrorContent = string.Empty;
        StringBuilder sb3 = new StringBuilder();

        public BattleLogUtils()
        {
            Init();
        }

        private string GetLogFile()
        {
            string strFile = String.Empty;
            strFile = Application.persistentDataPath;
            // The returned path is Battle.Log in the parent folder of Application.dataPath.
            strFile = Application.dataPath + "/../" + "Battle.Log";
            return strFile;
        }
        // 初始化日志字段
        public void Init()
        {
            // Deletes any existing log and opens a new one, so each call starts a fresh file.
            InitSystem(GetLogFile(), 1024);
        }

        /// <summary>
        /// Closing the stream and nulling the writer makes TraceFile return early. Because mfstream
        /// is closed without a null check, Init must have run since the last Clear.
        /// </summary>
        public void Clear()
        {
            mstrLastErrorContent = string.Empty;
            mfstream.Close();
            mfstream = null;
            mStreamWtiter = null;
        }

        private void InitSystem(string strFileName, int iLogLines = 512)
        {
            mstrLastWarningContent = string.Empty;
            mstrLastErrorContent = string.Empty;
            miMaxLogLines = iLogLines;
            try
            {
                // Delete is followed by CreateNew. If either step throws, FileMode.Create is
                // tried, which truncates any existing file; an exception from that second attempt
                // propagates out of the constructor.
                if (File.Exists(strFileName))
                {
                    File.Delete(strFileName);
                }
                mfstream = new FileStream(strFileName, FileMode.CreateNew, FileAccess.Write, FileShare.ReadWrite); // FileShare.ReadWrite 支持第三方Log日志程序， FileShare.Read 独占，锁定
                mStreamWtiter = new StreamWriter(mfstream);
            }
            catch (Exception)
            {
                mfstream = new FileStream(strFileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                mStreamWtiter = new StreamWriter(mfstream);
            }
        }

        /// <summary>
        /// iType==0 Info; ==1 Warn;  ==  else Error
        /// </summary>
        /// <returns></returns>
        private string StringBuilderCurrTime(int iType)
        {
            if (sb2 == null)
            {
                return string.Empty;
            }
            if (sb2.Length > 0)
            {
                sb2.Remove(0, sb2.Length);
            }

            if (iType == 0)
            {
                sb2.Append(strInfo1);
            }
            else if (iType == 1)
            {
                sb2.Append(strInfo2);
            }
            else
            {
                sb2.Append(strInfo3);
            }
            sb2.Append(DateTime.Now.ToString(strTimeFlag));
            sb2.Append(strInfo4);
            // Produces the type prefix, the time in MM-dd HH:mm:ss and "]", with no space before
            // the message that TraceFile writes right after it.
            return sb2.ToString(0, sb2.Length);
        }

        public void TraceFile(int iType, string str)
        {
            if (mStreamWtiter == null)
            {
                return;
            }
            try
            {
                string strtime = StringBuilderCurrTime(iType);
                mStreamWtiter.Write(strtime);
                mStreamWtiter.WriteLine(str);
                // Flushed for every line so the file stays current; any write exception is ignored
                // and that line is lost.
                mStreamWtiter.Flush();
            }
            catch (IOException)
            {
            }
            catch (Exception)
            {

            }
            try
            {
                // The post-increment means the check sees the count from before this line, so with
                // a limit of 1024 the rewind happens after the 1026th line is written. Seek moves
                // back to byte 0 without truncating, so new lines overwrite from the start and
                // older text beyond them stays in the file.
                if (miCurLogLines++ > miMaxLogLines)
                {
                    if (mfstream != null)
                        mfstream.Seek(0, SeekOrigin.Begin);
                    miCurLogLines = 0;
                }
            }
            catch (Exception)
            {
            }
        }

        public void Log(params System.Object[] args)
        {
        }
        /// <summary>
        ///  Warning:  TimeFlag  Content
        /// </summary>
        public void LogWarning(params System.Object[] args)
        {
            // Keeps the text as the last warning, then writes it with the Warn prefix.
            string strContent = StringBuilderContent(args);
            mstrLastWarningContent = strContent;
            TraceFile(1, strContent);
        }
        /// <summary>
        /// Error:  TimeFlag  Content
        /// </summary>
        public void LogError(params System.Object[] args)
        {
            string strContent = StringBuilderContent(args);
            mstrLastErrorContent = strContent;
            // Type 2 falls into the Error branch of the prefix; the text also goes to the Unity
            // console.
            TraceFile(2, strContent);
            Debug.LogError(strContent);
      }

        /// <summary>
        /// 合并日志信息字符串，这样在定位定章的时候更加好
        /// </summary>
        private string StringBuilderContent(System.Object[] args)
        {
            if (sb3 == null)
            {
                return string.Empty;
            }
            if (sb3.Length > 0)
            {
                sb3.Remove(0, sb3.Length);
            }
            // Arguments are appended in order with no separator, e.g. ("hp=", 5) gives "hp=5", and
            // a null element appends nothing.
            int len = args.Length;
            for (int i = 0; i < len; i++)
            {
                sb3.Append(args[i]);
            }

            return sb3.ToString(0, sb3.Length);
        }
    }
}
