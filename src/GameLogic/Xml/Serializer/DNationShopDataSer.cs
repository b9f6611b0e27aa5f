/*
 * Holds DNationShopDataInfo rows from the NationShopData table and looks rows up by one field at a
 * time. OnLogicExportXml allocates mArrays at the size given on its first call and then stores
 * each row at its index. Every GetBy method scans from row 0 and returns the first row whose field
 * equals the argument, or null when none does or the array is not loaded. Destroy discards the
 * rows and then runs the base cleanup, after which DataIsEmpty is true.
 */
namespace Civilization.GameLogic.Xml.Serializer
{
    public class DNationShopDataSer : XmlSerializer
    {
        [UnityEngine.SerializeField]
        private DNationShopDataInfo[] mArrays;

        public DNationShopDataSer()
        {
        }

        public string FileName
        {
            get { return GetXMLName("NationShopData"); }
        }
        /// <summary>
        /// Rows are placed by iRow, not appended, so the array keeps the table's row order and the
        /// getters search in that order.
        /// </summary>
        public override void OnLogicExportXml(int iMaxRows, int iRow, Lanuch.XML.XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DNationShopDataInfo[iMaxRows];
            }
            mArrays[iRow] = new DNationShopDataInfo(table);
        }

        public override bool DataIsEmpty()
        {
            return mArrays == null;
        }

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Returns the earliest row with this ID; later rows with the same ID are unreachable here.
        /// </summary>
        public DNationShopDataInfo GetByID(int id)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].ID == id)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DNationShopDataInfo GetByAwardId(int awardid)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].AwardId == awardid)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Goods type can repeat across rows. The result is only the first such row, not a list,
        /// and the same applies to the rate, limit, money and count lookups below.
        /// </summary>
        public DNationShopDataInfo GetByGoodsType(int goodstype)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].GoodsType == goodstype)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Compares Rate as an exact integer; there is no range or closest-value matching.
        /// </summary>
        public DNationShopDataInfo GetByRate(int rate)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].Rate == rate)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DNationShopDataInfo GetByJoinLimit(int joinlimit)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].JoinLimit == joinlimit)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DNationShopDataInfo GetByExploitNum(int exploitnum)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].ExploitNum == exploitnum)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Money type and money amount are looked up independently. A row found by one is not
        /// checked against the other, so combined conditions must be tested by the caller on the
        /// returned row.
        /// </summary>
        public DNationShopDataInfo GetByMoneyType(int moneytype)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].MoneyType == moneytype)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DNationShopDataInfo GetByMoneyNum(int moneynum)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].MoneyNum == moneynum)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null both when the array is missing and when no row has this count, so a null
        /// result does not show which case occurred.
        /// </summary>
        public DNationShopDataInfo GetByAtkCityNum(int atkcitynum)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].AtkCityNum == atkcitynum)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
