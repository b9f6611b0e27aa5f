/*
 * Holds the armies stationed in the city, one CityArmyData per server row, each filled by SetData.
 * Exists lets callers test whether an army UID is currently present.
 */
using ClientNet.VirtualObejct;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    public class CityArmyData
    {

        /// <summary>
        /// 份军队ID
        /// </summary>
        public string ArmyUID { get; private set; }

        /// <summary>
        /// 主将
        /// </summary>
        public string MainGeneralCfgID { get; private set; }

        public void SetData(VarStore varStore)
        {
            // Columns are read from position 0: the army UID first, then the main general's config
            // ID.
            varStore.Position = 0;
            ArmyUID = varStore.GetString();
            MainGeneralCfgID = varStore.GetString();
        }
    }

    /// <summary>
    ///city_army_rec 城市军队记录
    /// </summary>
    public class CityArmyRecord : VirtualObjectRecord<CityArmyData>
    {
        public CityArmyRecord()
            : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_CITY_ARMY_REC)
        {

        }

        protected override void ReadItemData(int row, CityArmyData item, VarStore varStore)
        {
            item.SetData(varStore);
        }

        public override void Create()
        {
        }

        /// <summary>
        /// Compares UIDs with string.Equals, which is an exact, case-sensitive match. It returns
        /// false when Data is null or empty.
        /// </summary>
        public bool Exists(string ArmyUID)
        {
            if (Data != null && Data.Count > 0)
            {
                for (int i = 0; i < Data.Count; i++)
                {
                    if (Data[i].ArmyUID.Equals(ArmyUID))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override void Destroy()
        {
            Destory();
        }
    }
}
