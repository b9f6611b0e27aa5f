namespace Civilization.GameLogic.RedPoint
{
    public class RedPointDefine
    {
        /// <summary>
        /// 红点发生改变
        /// </summary>
        public const int OnRedPointChange = 10001;
        /// <summary>
        /// 红点数量发生改变
        /// </summary>
        public const int OnRedPointNumChange = 10002;
    }
}
