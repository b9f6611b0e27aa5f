/*
 * Buff categories; None is the default zero value of the enum.
 */
namespace Civilization.GameLogic.Buff
{
    public enum BuffType
    {
        None,
        Battle,       //战斗
        Economic,     //经济
        Assist		    //辅助	
    }
}
