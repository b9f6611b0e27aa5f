/*
 * Holds an ArmyInfo together with the x and y tile coordinates that army returns to, filled by the
 * three-argument constructor or field by field.
 */
using Civilization.GameLogic.ServerData;
namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 出征部队每个Item的数据
    /// </summary>
    public class FightArmyItemData {

        public ArmyInfo armyInfo;   //部队信息
        public int nDataX;  //部队返回目标地块的x坐标
        public int nDataY;  //部队返回目标地块的y坐标

        public FightArmyItemData()
        {

        }

        public FightArmyItemData(ArmyInfo info,int x,int y)
        {
            armyInfo = info;
            nDataX = x;
            nDataY = y;
        }
    }
}
