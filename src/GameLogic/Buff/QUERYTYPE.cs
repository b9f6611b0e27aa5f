/*
 * Filter for buff queries; implicit numbering makes ALL 0, BUFF 1 and EFFECT 2.
 */
namespace Civilization.GameLogic.Buff
{
    public enum QUERYTYPE
    {
        ALL,                        //获得所有增益效果（buff + effect）
        BUFF,                       //只获得buff
        EFFECT,                     //只获得effect
    };
}
