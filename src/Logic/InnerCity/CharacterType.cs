namespace Civilization.Logic.InnerCity
{
    public enum CharacterType
    {
        /// <summary>
        /// TaskNpc is 0, so an unset field reads as a task NPC; values run 0 to 9.
        /// </summary>
        TaskNpc=0,       //关卡场景npc
        UnLockNpc = 1,   //开启非任务行为
        Challenge = 2,   //挑战boss战
        Formation = 3,   //阵法 
        Transfer = 4,    //传送  
        CommonNpc = 5,   //玩家内城  

        BuildNpc = 6,   //内城建造npc
        BattleArenaNpc = 7,//霸道竞技场
        TrainGeneralNpc = 8, //训练基地
        RuinsBattleNpc = 9,//古战场
    }
}
