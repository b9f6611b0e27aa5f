namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// The army's static states under the names the army panels read them by. An army in its
    /// city, waiting for orders, is in none of the conditions.
    /// </summary>
    public static class ArmyStatus
    {
        public const ARMY_STATIC_STATUS Null = ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_NULL;
        public const ARMY_STATIC_STATUS Default = ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_NULL;
        public const ARMY_STATIC_STATUS ARMY_STATUS_CITY = ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_NULL;
        public const ARMY_STATIC_STATUS ARMY_STATUS_WAITING = ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_NULL;
        /// <summary>
        /// 疲惫（修）
        /// </summary>
        public const ARMY_STATIC_STATUS Rest = ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_TIRED;
        /// <summary>
        /// 重伤（治疗）
        /// </summary>
        public const ARMY_STATIC_STATUS Heal = ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_HURT;
    }
}
