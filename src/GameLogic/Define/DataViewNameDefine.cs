/*
 * Integer ids for the hero, army and material viewports, numbered 1 to 3.
 */
namespace Civilization.GameLogic.Define
{
    public class DataViewNameDefine
    {
        public const int VIEWPORT_HERO = 1;
        public const int VIEWPORT_ARMY = 2;
        public const int VIEWPORT_MATERIAL = 3;
    }
}
