/*
 * Shows the treasure activity red point during a daily time window while the role's PlayerResCount
 * is 0. Init reads the activity cost config as a capital type and an amount. Only if that parses
 * into two parts does it read the window as two second-of-day numbers split on ':'. The state is
 * recomputed on every PlayerResCount change and by a one-second repeating timer. Destroy removes
 * the timer together with the binding.
 */
using System;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.ServerData;
using UnityEngine.EventSystems;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.RedPoint
{
    public class TreasureRedPoint: BaseRedPoint
    {
        private CapitalType mCapitalType;

        private int CostVaule;

        /// <summary>
        /// Counted in seconds since midnight and compared against PassedTodaySeconds. It stays 0 if
        /// the config is missing or malformed.
        /// </summary>
        private int StartActivity; //（以00:00开始）

        /// <summary>
        /// Inclusive end of the window, in the same units as StartActivity.
        /// </summary>
        private int EndActivity;
        public TreasureRedPoint() : base(RedPointType.RED_TYPE_TREASURE)
        {
        }

        public override bool Init()
        {
            var vaule = API.Text.GetGameConfigString(GameConfigDefine.TreasureAcivityCost);
            if (!string.IsNullOrEmpty(vaule))
            {
                var data = API.StringHelper.Split(vaule, ',', StringSplitOptions.RemoveEmptyEntries);
                // Anything other than exactly two comma-separated parts leaves all four fields at
                // their defaults.
                if (data.Length == 2)
                {
                    mCapitalType = (CapitalType) API.StringHelper.IntParse(data[0], 0);
                    CostVaule = API.StringHelper.IntParse(data[1], 0);
                    var vauleTimes = API.Text.GetGameConfigString(GameConfigDefine.TreasureActivityTime);
                    if (!string.IsNullOrEmpty(vauleTimes))
                    {
                        var dataTimes = API.StringHelper.Split(vauleTimes, ':', StringSplitOptions.RemoveEmptyEntries);
                        if (dataTimes.Length == 2)
                        {
                            StartActivity = API.StringHelper.IntParse(dataTimes[0], 0);
                            EndActivity = API.StringHelper.IntParse(dataTimes[1], 0);
                        }
                    }
                }
            }

            API.Role.BindProp("PlayerResCount", OnResCountChange);
            // Polling every second is what moves the point in and out of the time window, since no
            // event marks those moments.
            Helper.Timer.CreateRepeatTimer("TreasureRedPoint",1.0f,OnUpdateTimerEvent);
            return true;
        }

        void OnUpdateTimerEvent(VarStore varStore)
        {
            SetState();
        }
        

        void OnResCountChange()
        {
            SetState();
        }

        private void SetState()
        {
            int curTime = API.GameTime.PassedTodaySeconds;
            // Both bounds are inclusive. For example, window 36000:43200 shows at 36000 and at
            // 43200 but not at 43201.
            if (curTime < StartActivity || curTime > EndActivity)
            {
                Value = false;
            }
            else
            {
                // Only a count of exactly 0 turns the point on, and every other value turns it
                // off.
                switch (API.Role.PlayerResCount)
                {
                    case 0:
                        Value = true;
                        break;
                    case 1:
                        Value = false;
                        break;
                    default:
                        Value = false;
                        break;
                }
            }
        }

        public override void Destroy()
        {
            API.Role.UnBindProp("PlayerResCount", OnResCountChange);
            Helper.Timer.DestroyTimer("TreasureRedPoint");
            base.Destroy();
        }
    }
}
