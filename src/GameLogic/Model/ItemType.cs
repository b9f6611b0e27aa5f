namespace Civilization.GameLogic.Model
{
    public enum ItemType
    {
        /// <summary>
        /// None is -1, so the default(ItemType) of an unset field is RoleExp (0), not None.
        /// </summary>
        None = -1,//		
        RoleExp = 0,		//体验值100
        Crop = 1,				//粮食101
        Wood = 2,				//木材102
        Metal = 3,			//铜矿103
        Stone = 4,			//灵石104
        Hero = 5,//		
        Redif = 6,			//兵107
        Build = 7,			
        Copper = 8,       //铜钱108
        Buff = 9,         //加buff
        GuildExp = 10,     //联盟经验
        Silver = 11,      //银币111
        StaminaLimitAdd = 12,		//累加(达到上限)精力值112
        StaminaUnLimitAdd = 13,		//累加(不到上限)精力值113
        HeroExpAdd = 14,	//增加某位泰坦精华卡	
        Other = 15,		//其他物品类型	
        Precious = 16,	//大就模拟道具	
        HeroFragment3 = 17,	//增加三星泰坦碎片	
        HeroFragment4 = 18,	//增加4星泰坦碎片	
        HeroFragment5 = 19,	//增加5星泰坦碎片
        HeroEvoFragment3 = 20,	//增加3星泰坦进化碎片	 
        HeroEvoFragment4 = 21,	//增加4星泰坦进化碎片	 
        HeroEvoFragment5 = 22,	//增加5星泰坦进化碎片
        SoldierEvoCard = 23,		//兵种进化卡	
        RandomArmCard = 24,		//兵种随机卡	
        TalentBook = 25,		//天赋书	
        /// <summary>
        /// Values 26 and 27 have no member; casting either gives an ItemType with no name.
        /// </summary>
        ITEMTYPE_5STAR_ADVANCE_FRAGMENT = 28,	// 5星高级泰坦将魂
        ITEMTYPE_SUPERCARD_ADVANCE_FRAGMENT = 29, // 超级泰坦将魂
        ITEMTYPE_HERO_FRAGMENT = 30,	// 泰坦碎片
        HeroExpCard = 31,	// 泰坦经验卡
        HeroLevelBreach = 32,   // 英灵突破卡
    }
}
