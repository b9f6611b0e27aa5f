using UnityEngine;

namespace Civilization.Launch.Native
{
	/// <summary>
	/// 战斗角色 Debug属性
	/// </summary>
	public struct ClientDebugActorPros
	{	/// <summary>
		/// 注册ID
		/// </summary>
		public int id;
		/// <summary>
		/// 当前剩余兵力数
		/// </summary>
		public int soldierCount;
		/// <summary>
		/// 兵力总数
		/// </summary>
		public int soldierCountMax;
		/// <summary>
		/// 兵种类型（禁卫1，亲兵2，辅助3)
		/// </summary>
		public int soldierType;
		/// <summary>
		/// 子兵种类型
		/// </summary>
		public int subSoldierType;
		/// <summary>
		/// 攻击方式(ATTACK_TYPE_M1->近战攻击方式，ATTACK_TYPE_M2->远程攻击方式)
		/// </summary>
		public int attackType;
		/// <summary>
		/// 远程攻击速度
		/// </summary>
		public int attackSpeedRemote;
		/// <summary>
		/// 远程攻击距离
		/// </summary>
		public float attackRangeRemote;
		/// <summary>
		/// 近程攻击速度
		/// </summary>
		public int attackSpeedMelee;
		/// <summary>
		/// 近程攻击距离
		/// </summary>
		public float attackRangeMelee;
		/// <summary>
		/// 弹药量
		/// </summary>
		public int ammoAmount;
		/// <summary>
		/// 弹药量(底值)
		/// </summary>
		public int ammoAmountBase;
		/// <summary>
		/// 移动速度
		/// </summary>
		public float speed;
		/// <summary>
		/// 移动速度(底值)
		/// </summary>
		public float speedBase;
		/// <summary>
		/// 攻击速度(底值)
		/// </summary>
		public int attackSpeedBase;
		/// <summary>
		/// 攻撃底值
		/// </summary>
		public int atkBase;
		/// <summary>
		/// 防御底值
		/// </summary>
		public int defBase;
		/// <summary>
		/// 命中率底值
		/// </summary>
		public int hitBase;
		/// <summary>
		/// 闪避率底值
		/// </summary>
		public int dodgeBase;
		/// <summary>
		/// 暴击率底值
		/// </summary>
		public int critBase;
		/// <summary>
		/// 伤兵数量
		/// </summary>
		public int wounderSoldierCount;
		/// <summary>
		/// 是否死亡
		/// </summary>
		public bool isDead;
		/// <summary>
		/// 警戒距离
		/// </summary>
		public float alertRange;
		/// <summary>
		/// 攻击距离
		/// </summary>
		public float attackkRange;
		/// <summary>
		/// 索敌目标的类型
		/// </summary>
		public int searchTargetType;
		/// <summary>
		/// 攻击速度-固定值
		/// </summary>
		public int attackSpeedFixed;
		/// <summary>
		/// 攻击速度-百分比(万份比)
		/// </summary>
		public int attackSpeedPercent;
		/// <summary>
		/// 移动速度-固定值
		/// </summary>
		public int speedFixed;
		/// <summary>
		/// 移动速度-百分比(万份比)
		/// </summary>
		public int speedPercent;
		/// <summary>
		/// 弹药量-固定值
		/// </summary>
		public int ammoAmountFixed;
		/// <summary>
		/// 弹药量-百分比(万份比)
		/// </summary>
		public int ammoAmountPercent;
		/// <summary>
		/// 攻撃-百分比(万份比)
		/// </summary>
		public int atkAddPercent;
		/// <summary>
		/// 攻撃-剛值	
		/// </summary>
		public int atkAddFixed;
		/// <summary>
		/// 防御-百分比(万份比)
		/// </summary>
		public int defAddPercent;
		/// <summary>
		/// 防御-剛值
		/// </summary>
		public int defAddFixed;
		/// <summary>
		/// 命中率-百分比(万份比)
		/// </summary>
		public int hitAddPercent;
		/// <summary>
		/// 命中率-剛值
		/// </summary>
		public int hitAddFixed;
		/// <summary>
		/// 闪避率-百分比(万份比)
		/// </summary>
		public int dodgeAddPercent;
		/// <summary>
		/// 闪避率-剛值
		/// </summary>
		public int dodgeAddFixed;
		/// <summary>
		/// 暴击率-百分比(万份比)
		/// </summary>
		public int critAddPercent;
		/// <summary>
		/// 暴击率-剛值
		/// </summary>
		public int critAddFixed;
		/// <summary>
		/// 伤害增加
		/// </summary>
		public int damageAddPercent;
		/// <summary>
		/// 伤害减少
		/// </summary>
		public int damageReducePercent;
		/// <summary>
		/// 伤兵比例
		/// </summary>
		public int wounderSoldierRate;
		/// <summary>
		/// 对骑兵的伤害加成(万分比)
		/// </summary>
		public int riderDamageAdd;
		/// <summary>
		/// 对弓兵的伤害加成(万分比)
		/// </summary>
		public int archerDamageAdd;
		/// <summary>
		/// 对步兵的伤害加成(万分比)
		/// </summary>
		public int footmanDamageAdd;
		/// <summary>
		/// 被骑兵的伤害减免(万分比)
		/// </summary>
		public int riderDamageReduce;
		/// <summary>
		/// 被弓兵的伤害减免(万分比)
		/// </summary>
		public int archerDamageReduce;
		/// <summary>
		/// 被步兵的伤害减免(万分比)
		/// </summary>
		public int footmanDamageReduce;
		/// <summary>
		/// 控制状态
		/// </summary>
		public int controlState;
		/// <summary>
		/// 能否使用主动技能
		/// </summary>
		public int cantUseInitiativeSkill;
		/// <summary>
		/// 能否使用触发技能
		/// </summary>
		public int cantUseTriggerSkill;
		/// <summary>
		/// 能否使用普通技能
		/// </summary>
		public int cantUseCommonSkill;
	}
}
