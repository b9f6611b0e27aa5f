/*
 * Holds DMedalGiftCostInfo rows from the MedalGiftCost table. OnLogicExportXml sizes the array
 * from the first row's iMaxRows and stores each row at its index. Each GetBy method scans the rows
 * in order and returns the first one whose field equals the argument. It returns null when nothing
 * matches or after Destroy has cleared the rows, which also makes DataIsEmpty true again.
 */
namespace Civilization.GameLogic.Xml.Serializer
{
    public class DMedalGiftCostSer : XmlSerializer
    {
        [UnityEngine.SerializeField]
        private DMedalGiftCostInfo[] mArrays;

        public DMedalGiftCostSer()
        {
        }

        public string FileName
        {
            get { return GetXMLName("MedalGiftCost"); }
        }
        public override void OnLogicExportXml(int iMaxRows, int iRow, Lanuch.XML.XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DMedalGiftCostInfo[iMaxRows];
            }
            mArrays[iRow] = new DMedalGiftCostInfo(table);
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
        /// If several rows share a colour, only the earliest is returned. The same holds for the
        /// cost type and cost lookups below.
        /// </summary>
        public DMedalGiftCostInfo GetByColor(int color)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].Color == color)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DMedalGiftCostInfo GetByGiftCostTYPE(int giftcosttype)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].GiftCostTYPE == giftcosttype)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DMedalGiftCostInfo GetByGiftCost(int giftcost)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].GiftCost == giftcost)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The string == compares by value, so a null argument matches a row whose Desc is null.
        /// </summary>
        public DMedalGiftCostInfo GetByDesc(string desc)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].Desc == desc)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
