/*
 * Keeps the local game clock in step with the server. Start registers the reply handler, sends one
 * time request at once, and then repeats it every 20 seconds; each send stamps the local tick
 * count. A reply passes three 64-bit values to CorrectLocalTime, and if it came more than half a
 * second after the last send, a one-off retry is scheduled.
 */
using System;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Core.Timer;
using Civilization.GameLogic.Net;
namespace Civilization.GameLogic.Service
{
    public class GameTimeService : BaseService
    {
        private const string GameTimeKey = "GameTimeService::ServerTime";
        private const string GemeTimeAgainKey = "GameTimeService::ServerTimeAgain";
        /// <summary>
        /// DateTime.Now ticks (100 ns units) at the last request, used to measure the round trip.
        /// </summary>
        private Int64 sendServerTicks = 0;

        public GameTimeService()
        {}

        public override bool Create()
        {
            if(base.Create())
            {
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if(base.Start(varStore))
            {
                API.Recived.RegistCustomCallback(GameMessageID.C2M_SERVER_TIME, On_Server_Time);
                
                // Immediate first sync, so local time is corrected without waiting 20 seconds for
                // the repeat timer.
                OnTimerSynchHeart(null);
                Helper.Timer.CreateRepeatTimer(GameTimeKey, 20f, OnTimerSynchHeart);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                API.Recived.UnRegistCustomCallback(GameMessageID.C2M_SERVER_TIME, On_Server_Time);
                Helper.Timer.DestroyTimer(GameTimeKey);
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if(base.Reset())
            {
                Stop();
                Start();
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                return true;
            }
            return false;
        }

        private void OnTimerSynchHeart(VarStore varStore)
        {
            sendServerTicks = DateTime.Now.Ticks;
            Helper.Net.SendCustom((ushort)CustomMessageID.M2L_SERVER_TIME_MSG, null);
        }

        private void On_Server_Time(VarStore args)
        {
            // Passes fields 2, 3 and 4 of the reply to CorrectLocalTime; what they mean is decided
            // there.
            API.GameTime.CorrectLocalTime(args.GetInt64(2), args.GetInt64(3), args.GetInt64(4));
            
            long nowRaiseTicks = DateTime.Now.Ticks;
            var ticks = nowRaiseTicks - sendServerTicks;
            // 5,000,000 ticks is 0.5 s: a reply 0.8 s after the send gives 8,000,000 and schedules
            // a retry, and that retry stamps a new send time.
            if (ticks > 5000000L)
            {
                Helper.Timer.CreateNormalTimer(GemeTimeAgainKey, 2, OnTimerSynchHeart);
            }
        }
    }
}
