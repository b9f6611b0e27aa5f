/*
 * Works out a gift badge from the role's BJ properties and the server time. SetState runs on Init,
 * on each Update and whenever any of the six bound properties changes. Destroy unbinds the same
 * six names.
 */
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
namespace Civilization.GameLogic.RedPoint
{
    public class BDDiaryGiftRedPoint:BaseRedPoint
    {
        public  BDDiaryGiftRedPoint() : base(RedPointType.BD_DiaryGift)
        {
        }
        public override bool Init()
        {
            API.Role.BindProp("BJ_Type", OnPropChange);
            API.Role.BindProp("BJ_Level",OnPropChange);
            API.Role.BindProp("BJ_IsYear", OnPropChange);
            API.Role.BindProp("BJ_CurDrawTime", OnPropChange);
            API.Role.BindProp("BJ_CurDrawTime1", OnPropChange);
            API.Role.BindProp("BJ_CurDrawTime2", OnPropChange);
            SetState();
            return true;
        }
        public override void Update()
        {
            SetState();
        }

        void OnPropChange()
        {
            SetState();
        }

        void SetState()
        {
            // Three separate checks are ORed. The regular draw needs its draw time to pass
            // CompareTime, a level above 0 and a type other than BJ_NONE. The annual draw needs
            // its own draw time, BJIsYear equal to 1 and a type other than BJ_NONE. The luxury
            // draw needs its own draw time and type BJ_LUXURY.
            bool bj =API.Tools.CompareTime( API.GameTime.GetServerTimestamp, API.Role.BJCurDrawTime) &&
                API.Role.BJLevel>0&&API.Role.BjType!=BJType.BJ_NONE;
            bool year= API.Tools.CompareTime(API.GameTime.GetServerTimestamp,API.Role.BJAnnualCurDrawTime);
            bool bjYear = year && API.Role.BJIsYear ==1 && API.Role.BjType != BJType.BJ_NONE;
              // year is reused here to hold the luxury draw time check.
              year = API.Tools.CompareTime(API.GameTime.GetServerTimestamp, API.Role.BJLuxuryCurDrawTime);
            bool luxury = year && API.Role.BjType == BJType.BJ_LUXURY && API.Role.BjType != BJType.BJ_NONE;
            Value = bj || bjYear || luxury;
        }

        public override void Destroy()
        {
            API.Role.UnBindProp("BJ_Type", OnPropChange);
            API.Role.UnBindProp("BJ_Level", OnPropChange);
            API.Role.UnBindProp("BJ_IsYear", OnPropChange);
            API.Role.UnBindProp("BJ_CurDrawTime", OnPropChange);
            API.Role.UnBindProp("BJ_CurDrawTime1", OnPropChange);
            API.Role.UnBindProp("BJ_CurDrawTime2", OnPropChange);
            base.Destroy();
        }
    }
}
