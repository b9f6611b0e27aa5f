/*
 * Socket lifecycle states, including listening and a failed end state.
 */
namespace Civilization.Core.Net
{
    public enum SockState
    {
        Idle = 0,
        Connecting = 1,
        Connected = 2,
        Listening = 3,
        Failed = 4,
    }
}
