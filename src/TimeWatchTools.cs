/*
 * Holds a lazily created shared instance of a timing helper. Its nested Watch record pairs a
 * string key with an accumulated time and a call count, and prints them in one line through
 * ToString.
 */
using API = Civilization.GameLogic.API;

public class TimeWatchTools
{
    private class Watch
    {
        public string key;
        public long totalTime;
        public int invokeCount;
        public override string ToString()
        {
            // Formats as " key =…, count = …, totalTime = …" through StringHelper.
            return API.StringHelper.StringBuilder(" key =", key, " count = ", invokeCount, " totalTime = ", totalTime);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }


    private static TimeWatchTools tools;
    public TimeWatchTools()
    {

    }

    public static TimeWatchTools Instance
    {
        get
        {
            // The instance is created on first access to Instance. The public constructor still
            // allows separate instances.
            if (tools == null) { tools = new TimeWatchTools(); }
            return tools;
        }
    }
    public void Begin()
    {
    }

    public void End(int key)
    {
    }


    public void End(string key)
    {
    }

    public void OnGUI()
    {
    }

    public void Clear()
    {
    }

    public void Show()
    {
    }
}
