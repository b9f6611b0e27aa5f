/*
 * Holds DMedalInfoInfo rows from the MedalInfo table and finds rows by any one of their fields.
 * OnLogicExportXml creates mArrays on its first call, sized by iMaxRows, and writes each row at
 * iRow. Each getter is a linear scan in row order that returns the first match. It returns null if
 * no row matches or nothing is loaded. Destroy nulls the array before the base cleanup, so
 * DataIsEmpty turns true and every getter returns null until rows are exported again.
 */
namespace Civilization.GameLogic.Xml.Serializer
{
    public class DMedalInfoSer : XmlSerializer
    {
        [UnityEngine.SerializeField]
        private DMedalInfoInfo[] mArrays;

        public DMedalInfoSer()
        {
        }

        public string FileName
        {
            get { return GetXMLName("MedalInfo"); }
        }
        public override void OnLogicExportXml(int iMaxRows, int iRow, Lanuch.XML.XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DMedalInfoInfo[iMaxRows];
            }
            mArrays[iRow] = new DMedalInfoInfo(table);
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
        /// The comparison uses string value equality, so it is case-sensitive. An empty or null
        /// configid only matches a row holding the same value.
        /// </summary>
        public DMedalInfoInfo GetByConfigID(string configid)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].ConfigID == configid)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DMedalInfoInfo GetBybuffID(string buffid)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].buffID == buffid)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Numeric fields like this one need not be unique, so the earliest row with the value wins
        /// and any later rows sharing it are never returned.
        /// </summary>
        public DMedalInfoInfo GetByStableInc(int stableinc)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].StableInc == stableinc)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DMedalInfoInfo GetByBoomInc(int boominc)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].BoomInc == boominc)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Matches only an exact value; it does not find the nearest limit at or below the
        /// argument.
        /// </summary>
        public DMedalInfoInfo GetByGiftEraLimit(int gifteralimit)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].GiftEraLimit == gifteralimit)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DMedalInfoInfo GetByDesc(string desc)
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

        /// <summary>
        /// Desc1 is matched separately from Desc, so a text found in one column is not found
        /// through the other getter.
        /// </summary>
        public DMedalInfoInfo GetByDesc1(string desc1)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].Desc1 == desc1)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
