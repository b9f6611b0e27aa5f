/*
 * Keeps the city's base resource amounts. Each server row is read into a CitybaseResInfo, and its
 * amount and PreTotalNum are then copied into per-resource properties on the record. GetNumByType
 * and GetPreTotalNum answer from those cached properties rather than scanning the rows. GetList
 * exposes the rows themselves.
 */
using System.Collections.Generic;
using Civilization.Core.Net;
using Civilization.Core.Var;
using ClientNet.VirtualObejct;

namespace Civilization.GameLogic.ServerData
{
    public class CitybaseResInfo
    {
       

        public ResType mResType { get; private set; }

        public int mNums { get; private set; }

        public long Limt { get; private set; }

        public int PreTotalNum { get; private set; }

        public void SetVaule(VarStore varStore)
        {
            // Reading starts again at column 0. The columns are type, amount, limit and previous
            // total, all read as ints. The limit is widened to long when it is stored.
            varStore.Position = 0;
            mResType = (ResType)varStore.GetInt();
            mNums = varStore.GetInt();
            Limt = varStore.GetInt();
            PreTotalNum = varStore.GetInt();
        }
    }

    /// <summary>
    ///city_base_res_rec  城市基础资源
    /// </summary>
    public class CityBaseResourceRecord : VirtualObjectRecord<CitybaseResInfo>
    {
        public CityBaseResourceRecord()
            : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_CITY_Base_REC)
        {

        }

        protected override void ReadItemData(int row, CitybaseResInfo item, VarStore varStore)
        {
            item.SetVaule(varStore);
            // Copying right after the row is parsed keeps the per-type properties equal to the
            // most recently read row of each resource type.
            SetValue(item.mResType, item.mNums, item.PreTotalNum);
        }

        public override void Create()
        {
           
        }
        public override void Destroy()
        {
            Destory();
        }

        /// <summary>
        /// Only crop, wood, metal and stone are cached, and other types are ignored. If two rows
        /// carry the same type, the one read last overwrites the earlier values.
        /// </summary>
        private void SetValue(ResType mType, int Value, long preTotal)
        {
            switch (mType)
            {
                case ResType.RESOURCE_TYPE_CROP:
                    Crop = Value;
                    PreTotalCrop = preTotal;
                    break;
                case ResType.RESOURCE_TYPE_WOOD:
                    Wood = Value;
                    PreTotalWood= preTotal;
                    break;
                case ResType.RESOURCE_TYPE_METAL:
                    Metal = Value;
                    PreTotalMetal = preTotal;
                    break;
                case ResType.RESOURCE_TYPE_STONE:
                    Stone = Value;
                    PreTotalStone = preTotal;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 粮食数量
        /// </summary>
        public int Crop { get; private set; }

        /// <summary>
        /// 长期化粮食数据
        /// </summary>
        public long PreTotalCrop { get; private set; }

        /// <summary>
        /// 木材
        /// </summary>
        public int Wood { get; private set; }

        /// <summary>
        /// 长期化木头
        /// </summary>
        public long PreTotalWood { get; private set; }

        /// <summary>
        /// 金属
        /// </summary>
        public int Metal { get; private set; }

        /// <summary>
        /// 长期化金属
        /// </summary>
        public long PreTotalMetal { get; private set; }

        /// <summary>
        /// 石头
        /// </summary>
        public int Stone { get; private set; }

        /// <summary>
        /// 长期化石料
        /// </summary>
        public long PreTotalStone { get; private set; }

        public List<CitybaseResInfo> GetList()
        {
            // Returns the record's Data list as it is, including every row type, even those that
            // SetValue ignores.
            return Data;

        }

        /// <summary>
        /// Reads the cached amount for one of the four resource types. It returns 0 for any other
        /// type, and also returns 0 before a row of that type has been read.
        /// </summary>
        public int GetNumByType(ResType fType)
        {
            int num = 0;
            switch (fType)
            {
                case ResType.RESOURCE_TYPE_CROP:
                    num = this.Crop;
                    break;
                case ResType.RESOURCE_TYPE_WOOD:
                    num = this.Wood;
                    break;
                case ResType.RESOURCE_TYPE_METAL:
                    num = this.Metal;
                    break;
                case ResType.RESOURCE_TYPE_STONE:
                    num = this.Stone;
                    break;
            }
            return num;
        }
        

        /// <summary>
        /// Same selection as GetNumByType, but for the previous-total values. Unknown types give 0.
        /// </summary>
        public long GetPreTotalNum(ResType resType)
        {
            long num = 0;
            switch (resType)
            {
                case ResType.RESOURCE_TYPE_CROP:
                    num = PreTotalCrop;
                    break;
                case ResType.RESOURCE_TYPE_WOOD:
                    num = PreTotalWood;
                    break;
                case ResType.RESOURCE_TYPE_METAL:
                    num = PreTotalMetal;
                    break;
                case ResType.RESOURCE_TYPE_STONE:
                    num = PreTotalStone;
                    break;
            }
            return num;
        }
    }
}
