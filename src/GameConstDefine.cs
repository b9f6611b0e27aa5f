/*
 * Reads the number of names in the EventDefine enumeration through Enum.GetNames; the class holds
 * no other state or behaviour.
 */
using Civilization.Launch.Language;

public class GameConstDefine
{
    public GameConstDefine() { }

    /// <summary>
    /// 事件接口类型总数
    /// </summary>
    private static int EventDefineCount
    {
        get
        {
            string[] tmpEventDefineName= System.Enum.GetNames(typeof(Civilization.Launch.Event.EventDefine));
            if (null != tmpEventDefineName)
                return tmpEventDefineName.Length;
            return 0;
        }
    }
}
