/*
 * Shows the sign-in red point until the role's new-gift draw flag equals 1, recomputing it
 * whenever either of the two bound role properties changes.
 */
using Civilization.Core.Net;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.RedPoint
{
    /// <summary>
    /// 青狐-达人签到-红点
    /// </summary>
    public class QQDTNoobRedPoint : BaseRedPoint
    {
        public QQDTNoobRedPoint()
            : base(RedPointType.QQDT_Noob)
        {
        }

        public override bool Init()
        {
            API.Role.BindProp(RolePropName.BJ_IsDrawNewGiftForQQ, OnPropChange);
            API.Role.BindProp(" BJ_IsQQUser", OnPropChange);
            SetState();
            return true;
        }

        void OnPropChange()
        {
            SetState();
        }

        void SetState()
        {
            // Any value other than 1, including 0, shows the point; only exactly 1 hides it.
            bool value = ((API.Role.BJIsDrawNewGiftForQQ == 1)) ? false : true;
            this.Value = value;
        }
         

        public override void Destroy()
        {
            API.Role.UnBindProp(RolePropName.BJ_IsDrawNewGiftForQQ, OnPropChange);
            API.Role.UnBindProp(" BJ_IsQQUser", OnPropChange);
            base.Destroy();
        }
    }
}
