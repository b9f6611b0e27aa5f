/*
 * Clock and frame-rate helper. Update, called once a frame, keeps a per-second FPS and a run-long
 * average from unscaled frame time. CorrectLocalTime stores offsets between server-supplied times
 * and the local clock. The server and local time properties rebuild current times from those
 * offsets plus DateTime.Now or realtimeSinceStartup. Until CorrectLocalTime runs the offsets are
 * zero, so those properties return purely local readings. The conversion methods translate between
 * Unix-epoch second counts and DateTime, some of them shifted by the server time-zone offset.
 */
using System;
using Civilization.Core.Helpers;

namespace Civilization.GameLogic.Tools
{
    public class GameTime
    {
        private float lastInterval;
        private float totalFps;
        private long compareTimeTicks;
        private long ServerMilliSecondOffset;
        private long ServerComputerTime;
        private int iTotalRunFrame;
        private int iSecondRunFrame;
        private float fTempDeltaTime;
        private float fTotalRunTime;
        private float fSecondRunTime;
        DateTime mGMTDateTime = new DateTime();
        string fpsLogStrName = "fpsLogName";
        
        private long frameCount = 1;
        private int iSecondFrameFps = 30;
        private int iAverageFPS = 30;

        public GameTime()
        {
        }

        public void InitFpsInfo()
        {
            // Logging runs only when this config flag is on; the FPS log then receives GameFPS
            // once per second.
            if (Launch.Utils.Config.bWriteFps)
            {
                FPSLogSystem.Instance.Init(true, false);

                if (Helper.Timer.IsHaveTimer(fpsLogStrName))
                {
                    Helper.Timer.DestroyTimer(fpsLogStrName);    
                }
                Helper.Timer.CreateRepeatTimer(fpsLogStrName, 1.0f, CountFpsLog);
            }
        }

        void CountFpsLog(Core.Var.VarStore varStore)
        {
            FPSLogSystem.Instance.LogFPS(GameFPS);
        }
        
        /// <summary>
        /// 程序运行到当前时刻的时间值，以秒为单位。由于是启动后所经过的时间，所以一开始该值为0，随着程序的运行，该值会越来越大。
        /// </summary>
        public float Time
        {
            // realtimeSinceStartup ignores timeScale, so cooldowns measured with it keep running
            // when SetTimeScale slows or stops the game.
            get { return UnityEngine.Time.realtimeSinceStartup; }
        }

        /// <summary>
        /// 按照 timeScale 处理后的，一帧所需的时间，以秒为单位，该属性值是只读的
        /// </summary>
        public float deltaTime
        {
            get { return UnityEngine.Time.deltaTime; }
        }

        public void SetTimeScale(float scale)
        {
            UnityEngine.Time.timeScale = scale;
        }

        public int GameFPS
        {
            get
            {
                return iSecondFrameFps;
            }
        }

        public int AverageGameFps
        {
            get
            {
                return iAverageFPS;
            }
        }

        public void Reset()
        {
            iSecondFrameFps = 30;
            iAverageFPS = 30;
            iTotalRunFrame = 0;
            iSecondRunFrame = 0;
            fTempDeltaTime = 0;
            fTotalRunTime = 0;
            fSecondRunTime = 0;
        }

        public void Update()
        {
            fTempDeltaTime = UnityEngine.Time.unscaledDeltaTime;
            
            // A zero delta is replaced with 0.01 s so the divisions below never see a zero total
            // on the first frame.
            if (fTempDeltaTime == 0)
            {
                fTempDeltaTime = 0.01f;                
            }

            iTotalRunFrame++;
            fTotalRunTime += fTempDeltaTime;
            // Average since start or the last Reset; for example, 3000 frames over 100 s gives 30.
            iAverageFPS = (int)((float)iTotalRunFrame / fTotalRunTime);

            iSecondRunFrame++;
            fSecondRunTime += fTempDeltaTime;
            // The per-second value changes only once more than a second has built up. For example,
            // 31 frames over 1.02 s gives 30, and then the counters restart from 0.
            if (fSecondRunTime > 1)
            {
                iSecondFrameFps = ((int)((float)iSecondRunFrame / fSecondRunTime));
                iSecondRunFrame = 0;
                fSecondRunTime = 0;
            }
        }

        public void CorrectLocalTime(long ServerTime, long ServerMilliSecond, long ServerMilliSecondOverseas)
        {
            // mGMTDateTime is the default DateTime (tick 0), so ServerTime is read as seconds from
            // that origin, and compareTimeTicks is its distance from local DateTime.Now in ticks.
            DateTime curTime = mGMTDateTime.AddSeconds(ServerTime);
            TimeSpan span = curTime.Subtract(DateTime.Now);
            compareTimeTicks = span.Ticks;

            long localMilli = (long)(UnityEngine.Time.realtimeSinceStartup * 1000);
            // Both offsets are milliseconds measured against realtimeSinceStartup, so adding the
            // current realtimeSinceStartup in ms later rebuilds each time without another server
            // message.
            ServerMilliSecondOffset = ServerMilliSecond - localMilli;
            ServerComputerTime = ServerMilliSecondOverseas - localMilli;

            if (API.RedPoint != null)
            {
                API.RedPoint.Update(); 
            }
        }

        public long GetServerTimestamp
        {
            get
            {
                // DateTime.Now plus the stored tick offset, converted to whole seconds from tick
                // 0, which is the same scale CorrectLocalTime read ServerTime on.
                return (long)(new TimeSpan((new DateTime()).AddTicks(DateTime.Now.Ticks + compareTimeTicks).Ticks)).TotalSeconds;
            }
        }

        public double GetDoubleServerTimestamp
        {
            get
            {
                return (new TimeSpan((new DateTime()).AddTicks(DateTime.Now.Ticks + compareTimeTicks).Ticks)).TotalSeconds;
            }
        }

        public DateTime GetServerTime
        {
            get
            {
                return (new DateTime()).AddTicks(DateTime.Now.Ticks + compareTimeTicks);
            }
        }

        public long GetComputerTimestamp
        {
            get
            {
                return ServerComputerTime + (long)(UnityEngine.Time.realtimeSinceStartup * 1000);
            }
        }

        public long GetServerTimeZoneOffset()
        {
            // The difference of the two millisecond offsets, converted to seconds with integer
            // division. For example, ServerComputerTime 4,600,000 and ServerMilliSecondOffset
            // 1,000,000 give 3600.
            return (ServerComputerTime - ServerMilliSecondOffset) / 1000;
        }

        public DateTime GetLocalDataTime
        {
            get
            {
                // Multiplying by 10000 turns milliseconds into the 100-nanosecond units
                // FromFileTimeUtc expects.
                return DateTime.FromFileTimeUtc(GetComputerTimestamp * 10000);
            }
        }

        /// <summary>
        /// 获取今天已经过去的秒数
        /// </summary>
        public int PassedTodaySeconds
        {
            get
            {
                DateTime dateTime = GetLocalDataTime;
                // For example, 01:02:03 gives 3723.
                return dateTime.Hour * 3600 + dateTime.Minute * 60 + dateTime.Second;
            }
        }

        /// <summary>
        /// 将秒转化为本地时间 utc 时间
        /// </summary>
        /// <param name="timestamp"></param>
        /// <returns></returns>
        public DateTime ConvertSecsToDateTime(long timestamp)
        {
            DateTime dtStart = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            DateTime dateTime = dtStart.AddSeconds(timestamp);
            // The local UTC offset is taken for that instant, so any daylight saving in effect
            // then is applied; the result's Kind stays Unspecified.
            return dateTime.AddHours(System.TimeZone.CurrentTimeZone.GetUtcOffset(dateTime).TotalHours);
        }

        /// <summary>
        /// 获取当前格林威治时间
        /// </summary>
        /// <param name="timestamp"></param>
        /// <returns></returns>
        public DateTime ConvertSecsToServerDataTime(long timestamp)
        {
            DateTime dtStart = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // The timestamp is shifted by GetServerTimeZoneOffset in seconds, so the result
            // depends on CorrectLocalTime having run.
            DateTime dateTime = dtStart.AddSeconds(timestamp + GetServerTimeZoneOffset());
            return dateTime;
        }

        /// <summary>
        /// 将utc时间转化为时间戳
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public long ConvertServerDataTimeToSecs(DateTime dateTime)
        {
            // ToUniversalTime treats a DateTime of Unspecified kind as local time, so the input's
            // Kind decides whether a local-to-UTC shift happens.
            DateTime dtStart = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // The offset is in seconds, so it is subtracted after the ticks are divided by 10000000,
            // keeping the units the same.
            return (dateTime.ToUniversalTime().Ticks - dtStart.Ticks) / 10000000 - GetServerTimeZoneOffset();
        }

        public long ServerUtcTime
        {
            // Current server time in milliseconds, built from the offset CorrectLocalTime stored
            // and the current real time.
            get { return ServerMilliSecondOffset + (long)(UnityEngine.Time.realtimeSinceStartup * 1000); }
        }
    }
}
