// Stand-in for the UWP host's helper that hands work over to the Unity thread. The host here has
// no separate Unity thread: the caller is already on the game's thread, so the work runs at once.
using System;

public class ActionHelper
{
    private static readonly ActionHelper mInstance = new ActionHelper();

    public static ActionHelper Instance
    {
        get { return mInstance; }
    }

    public void QueueOnU3DThread(Action<object> action, object state)
    {
        if (action != null)
        {
            action(state);
        }
    }
}
