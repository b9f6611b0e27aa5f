namespace Civilization.GameLogic.Model
{
  public enum EnemyType
  { 
    NPC = 0,
    PLAYER = 1,
    SOLDIER = 2
  }

  /// <summary>
  /// None 0 and Max 7 bracket Grade1 to Grade6; Max is one above Grade6.
  /// </summary>
  public enum Grade
  {
    None = 0,
    Grade1 = 1,   // 白才 绿 兰 紫 橙 红 金
    Grade2 = 2,
    Grade3 = 3,
    Grade4 = 4,
    Grade5 = 5,
    Grade6 = 6,
    Max = 7,
  }

  /// <summary>
  /// Implicit values: None 0, then State1 to State3 as 1 to 3.
  /// </summary>
  public enum BattleState
  { 
    None,           // 无
    State1,         // 战斗中
    State2,         // 战斗结果
    State3          // 战斗奖励
  }

  public enum BattleTimeState
  { 
    None,           // 无
    State1,         // 未参与中
    State2,         // 未参与完毕
    State3,         // 参与中
    State4,         // 将要结束
    State5,         // 结束
  }
}
