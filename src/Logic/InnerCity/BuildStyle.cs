/*
 * Picks one of two building styles, numbered 0 and 1.
 */
namespace Civilization.Logic.InnerCity
{
    public enum BuildStyle
    {
        EuropeStyle=0,  //欧洲古风
        ChineseStyle = 1,  //中国古风
    }
}
