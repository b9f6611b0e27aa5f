using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One sub-city of "city_rec_extra": its uid, name, tile, level and the time it will be abandoned (0 when it is not being abandoned).
    /// </summary>
    public class ExtraCity
    {
        public string CityUID { get; private set; }
        public string CityName { get; private set; }
        public int PosX { get; private set; }
        public int PosY { get; private set; }
        public int Level { get; private set; }
        public long mAbandon;

        public long Abandon
        {
            get { return mAbandon; }
        }

        public void SetData(VarStore varStore)
        {
            varStore.Position = 0;
            CityUID = varStore.GetString();
            CityName = varStore.GetWideStr();
            PosX = varStore.GetInt();
            PosY = varStore.GetInt();
            Level = varStore.GetInt();
            mAbandon = varStore.GetInt64();
        }
    }

    public class CityExtraRecord : Record<ExtraCity>
    {
        public CityExtraRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_CITYEXTRARECORD)
        {
        }

        protected override void ReadItemData(int row, ExtraCity item, VarStore varStore)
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
