/*
 * Plain record of one applicant: name, area, main position, level and a toggle flag.
 */
namespace Civilization.GameLogic.Service
{
    public class ApplierInfo
    {
        public string Name;
        public int Area;
        public int MainPosX;
        public int MainPosY;
        public int Level;
        public bool Toggle;
    }

}
