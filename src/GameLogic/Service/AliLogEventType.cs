namespace Civilization.GameLogic.Service
{
  /// <summary>
  /// Implicit values 0 to 4, so None is the default of a field.
  /// </summary>
  public enum AliLogEventType
    {
        //无
        None,
        /// <summary>
        /// 联盟事件
        /// </summary>
        AlliaEvent,
        /// <summary>
        /// 成员
        /// </summary>
        Member,
        /// <summary>
        /// 战事
        /// </summary>
        War,
        /// <summary>
        /// 外交
        /// </summary>
        Relation
    }
}
