/*
 * Region unlock states, whose values rise as unlocking progresses: not unlocked (0), can unlock
 * (1), unlocked (2).
 */
namespace Civilization.Logic.InnerCity
{
    public enum RegionState
    {
        NOTUNLOCK = 0,
        CANUNLOCK = 1,
        UNLOCKED = 2
    }
}
