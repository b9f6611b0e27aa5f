/*
 * Soldier types numbered 101 to 106; zero, the enum default, names none of them.
 */
namespace Civilization.GameLogic.UI
{
    public enum SoldierType2
    {
        SOLDIER_TYPE2_SHIELD = 101,
        SOLDIER_TYPE2_SPEAR = 102,
        SOLDIER_TYPE2_SWORD = 103,
        SOLDIER_TYPE2_LIGHT_CAVALRY = 104,
        SOLDIER_TYPE2_HEAVY_CAVALRY = 105,
        SOLDIER_TYPE2_ARCHER = 106,
    }
}
