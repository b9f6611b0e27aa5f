/*
 * Effect target kinds; implicit numbering after PLAYER makes CITY, ARMY and HERO 1, 2 and 3.
 */
namespace Civilization.GameLogic.Buff
{
    enum EFFECT_OBJECT_TYPE
    {
        EFFECT_OBJECT_TYPE_NONE = -1,
        EFFECT_OBJECT_TYPE_PLAYER = 0,
        EFFECT_OBJECT_TYPE_CITY,
        EFFECT_OBJECT_TYPE_ARMY,
        EFFECT_OBJECT_TYPE_HERO,
    }
}
