/*
 * Sub-item display layouts explicitly numbered -1 to 6, with None at -1 rather than at the default
 * zero.
 */
namespace Civilization.GameLogic.UI
{
    public enum WorldSceneSubItemShowType
    {
        None = -1,
        HeadName = 0,//name valueHead
        Name = 1,
        BiggerIconName = 2,

        IconName = 3,
        IconValue = 4,

        Slider = 5,
        NumSlider = 6,
    };
}
