namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Sub-messages of the item container reply (the first value after the header).
    /// </summary>
    public static class ITEM_CONTAINER_S2C_MSG
    {
        public const int ITEM_CONTAINER_SUB_MSG_USE_ITEM_S2C = 1;
        public const int ITEM_CONTAINER_SUB_MSG_USE_ITEM_REWARD_S2C = 2;
        public const int ITEM_CONTAINER_SUB_MSG_MAIL_REWARD = 3;
        public const int ITEM_CONTAINER_SUB_MSG_REWARD_ITEM_INFO = 4;
    }
}
