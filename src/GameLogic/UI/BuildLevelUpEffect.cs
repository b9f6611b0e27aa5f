/*
 * Plain data for one building level-up effect row shown by the effect cells.
 */
namespace Civilization.GameLogic.UI
{
    public class BuildLevelUpEffect
    {
        public string PropName;
        public bool IsBuffDes;
        public string Current;
        public string Next;
    }
}
