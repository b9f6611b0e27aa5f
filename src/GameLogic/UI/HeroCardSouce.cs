/*
 * Hero card sources; values 6 to 9 are unassigned, which separates the two upgrade sources from
 * the rest.
 */
namespace Civilization.GameLogic.UI
{
    public enum HeroCardSouce
    {
        None = 0,
        PubRecruit = 1,
        RewardGet = 2,
        MailGet = 3,
        Fragment = 4,
        EquipCompound = 5,

        HeroUpgradeStage = 10,    // 武将升星
        HeroEvo = 11,    // 武将进化
    }
}
