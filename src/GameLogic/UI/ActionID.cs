using UnityEngine;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Values are implicit and follow declaration order, so a new action inserted mid-list
    /// renumbers every later action.
    /// </summary>
    public enum ActionID
    {
        /// <summary>
        /// BAI_START and BAI_END take 0 and 1 and bracket the whole sequence.
        /// </summary>
        BAI_START,
        BAI_END,
        BAI_BATTLE_INIT,                // 战斗开始之前
        BAI_MOVE_INFO,                    // 移动路径信息
        BAI_BATTLE_START,                // 一场战斗开始
        BAI_BATTLE_END,                    // 一场战斗结束
        BAI_BATTLE_RANK_START,            // 一波战斗开始
        BAI_BATTLE_RANK_END,            // 一波战斗结束
        BAI_READY_START,                // 一次 ready 操作开始
        BAI_READY_END,                    // 一次 ready 操作结束
        BAI_READY_ACTION_START,            // 出手开始
        BAI_READY_ACTION_END,            // 出手结束
        BAI_BATTLE_ACTION_START,        // 战斗开始
        BAI_BATTLE_ACTION_END,            // 战斗结束
        BAI_BATTLE_SKILL,                // 开始放技能
        BAI_BATTLE_SKILL_LACK_RANGE,    // 技能射程不足
        BAI_BATTLE_SKILL_PREPARE,        // 准备
        BAI_BATTLE_SKILL_PREPAREING,    // 准备完毕
        BAI_BATTLE_SKILL_INTERRUPT,        // 技能终止
        BAI_BATTLE_SKILL_LOSE_SOLIDERS,        // 战斗中丢失的兵力信息  自己的
        BAI_BATTLE_SKILL_REVERT_SOLIDERS,        // 战斗中恢复的兵力信息  自己的
        BAI_BATTLE_CAN_NOT_FIGHT,    // 不能再战斗提示
        BAI_BATTLE_ATTR_INC,            // 属性增加
        BAI_BATTLE_ATTR_DEC,            // 属性减少
        BAI_BATTLE_ATTR_INC_PERCENT,    // 属性增加百分比
        BAI_BATTLE_ATTR_DEC_PERCENT,    // 属性减少百分比
        BAI_BATTLE_EXP,                    // 经验书奖励
        BAI_BATTLE_DUR,                    // 敌方都死掉之后的耐久度减少
        BAI_BATTLE_EXPLOIT,                // 功勋加值 
        BAI_BATTLE_PLAYER_EXP,            // 玩家经验加值
        BAI_BATTLE_DYNAMIC_RES_REWARD,    // 裂谷中的资源  战斗胜利中得到的资源可能是裂谷的
        BAI_BATTLE_HERO_LEVEL_DIFFER,    // 武将战胜低于自己等级的武将时提升的等级文字显示差值
        BAI_BATTLE_DYNAMIC_RES_PROP,    // 显示前线将领在占领裂谷资源后 道具的变化
        BAI_BATTLE_TERRAIN_PRELOSE,        // 地形带来的伤害
        BAI_BATTLE_BUFF,                // Buff补充
        BAI_BATTLE_TALENT_BOOK,            // 天赋书奖励
        BAI_BATTLE_EXPLOIT_SPEC,        //记录特殊武勋积分类别  主要解决运行前线将领战斗时，再切换前线战斗模式的问题
        BAI_BATTLE_FLAG_TYPE,            //显示旗子的颜色
        /// <summary>
        /// Last member; its value is one past the final battle action.
        /// </summary>
        BAI_PARAM,
    }
}
