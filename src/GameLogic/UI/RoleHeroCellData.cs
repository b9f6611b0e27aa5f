/*
 * Data for one hero cell: the constructor sets all four values, and the private setters stop code
 * outside the class from changing them afterwards.
 */
namespace Civilization.GameLogic.UI
{
    public class RoleHeroCellData
    {
        public RoleHeroCellData(string id, int heroId, int areaNameT, int inde)
        {
            this.generalID = id;
            this.heroID = heroId;
            this.index = inde;
            this.areaNameType = areaNameT;
        }

        public int index { get; private set; }

        public int heroID { get; private set; }

        public int areaNameType { get; private set; }

        public string generalID { get; private set; }
    }
}
