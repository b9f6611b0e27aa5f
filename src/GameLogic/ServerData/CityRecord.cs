using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One of the player's cities, a row of "city_rec": its uid, name, tile, level, whether it is
    /// the main city, and the time it will be abandoned (0 when it is not being abandoned).
    /// </summary>
    public class City
    {
        public string strUID { get; private set; }
        public string strName { get; private set; }
        public int nPosX { get; private set; }
        public int nPosY { get; private set; }
        public int Level { get; private set; }
        public bool nMainCity { get; private set; }
        public long Abandon { get; private set; }

        public void SetData(VarStore varStore)
        {
            varStore.Position = 0;
            strUID = varStore.GetString();
            strName = varStore.GetWideStr();
            nPosX = varStore.GetInt();
            nPosY = varStore.GetInt();
            Level = varStore.GetInt();
            nMainCity = varStore.GetInt() == 1;
            Abandon = varStore.GetInt64();
        }
    }

    public class CityRecord : Record<City>
    {
        public CityRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_CITY)
        {
        }

        protected override void ReadItemData(int row, City item, VarStore varStore)
        {
            item.SetData(varStore);
        }

        /// <summary>
        /// Reads the table again from its current rows.
        /// </summary>
        public void Reset()
        {
            Clear();
            QueryData();
        }
    }
}
