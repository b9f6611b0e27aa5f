/*
 * Sets the daily gift red point from a time comparison between the server timestamp and the role's
 * last draw time. It is recomputed when either of two role properties changes and again on every
 * Update call, so the value also follows the clock without any property change.
 */
using Civilization.Core.Net;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.RedPoint
{
    /// <summary>
    /// 青狐-达人-每日礼包
    /// </summary>
    public class QQDTDiaryGiftRedPoint : BaseRedPoint
    {
        public QQDTDiaryGiftRedPoint()
            : base(RedPointType.QQDT_DiaryGift)
        {
        }

        public override bool Init()
        {
            API.Role.BindProp(RolePropName.BJ_IsDrawNewGiftForQQ, OnPropChange);
            API.Role.BindProp(RolePropName.BJ_CurDrawTimeForQQ, OnPropChange);
            SetState();
            return true;
        }

        void OnPropChange()
        {
            SetState();
        }
      
        public override void Update()
        {
            base.Update();
            SetState();
        }
         

        void SetState()
        {
            // Recomputed from current values on each call; nothing is kept between calls.
            bool value = API.Tools.CompareTime(API.GameTime.GetServerTimestamp, API.Role.BJCurDrawTimeForQQ);
            this.Value = value;
        }

        public override void Destroy()
        {
            API.Role.UnBindProp(RolePropName.BJ_IsDrawNewGiftForQQ, OnPropChange);
            API.Role.UnBindProp(RolePropName.BJ_CurDrawTimeForQQ, OnPropChange);
            base.Destroy();
        }
    }
}
