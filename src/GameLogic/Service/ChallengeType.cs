using System;

namespace Civilization.GameLogic.Service
{
  /// <summary>
  /// Members take implicit values 0 to 6, so CHALLENGE_FREE is 0.
  /// </summary>
  [Flags]
  public enum ChallengeType
  {
    /// <summary>
    /// Values are consecutive, so combining them with bitwise OR does not yield separate members.
    /// </summary>
    CHALLENGE_FREE,				//野怪武斗
    CHALLENGE_FORMATION,	//军团战斗 老服
    CHALLENGE_GENERAL,    //征讨
    CHALLENGE_ELITE,			//精英征讨
    CHALLENGE_FORMATION_NEW,//军团战斗新服
    CHALLENGE_FORMATION_RANK,//军团战斗排名战
    CHALLENGE_MAX					//最大值
  }
}
