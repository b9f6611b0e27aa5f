using Civilization.GameLogic.Manager;

namespace Civilization.GameLogic.RedPoint
{
    /// <summary>
    /// Names of the role properties the red points bind to.
    /// </summary>
    public static class RolePropName
    {
        public const string Level = RolePropertyManager.LEVEL;
        public const string CurAtkCityValue = RolePropertyManager.CurAtkCityValue;
        public const string CS_CurBuyCount = RolePropertyManager.CS_CURBUYCOUNT;
        public const string BJ_IsDrawNewGiftForQQ = RolePropertyManager.BJ_IsDrawNewGiftForQQ;
        public const string BJ_CurDrawTimeForQQ = RolePropertyManager.BJ_CurDrawTimeForQQ;
    }
}
