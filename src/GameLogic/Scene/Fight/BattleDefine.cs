/*
 * Battle sides by screen position and color, plus the attacking and defending camps.
 */
namespace Civilization.GameLogic.Scene.Fight
{
    public enum Direction
    {
        Left_Blue = 0, //左_蓝
        Right_Red,  //右_红
    }

    public enum BATTLE_CAMP
    {
        ATTACK,
        DEFENSE
    };
}
