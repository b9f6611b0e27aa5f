namespace Civilization.Core.Timer
{
    /// <summary>
    /// The kind of a timer, by the number TimeHelper passes: 1 fires its count of times and is
    /// removed, 2 fires every interval until removed, 3 counts down once a second.
    /// </summary>
    public enum TimerMode : byte
    {
        ONCE = 1,
        LOOP = 2,
        LOOP_COUNT = 3,
    }
}
