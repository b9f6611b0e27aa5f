/*
 * Holds DResIdMapperKeyInfo rows read from the ResIDMapperKey table and finds the row that matches
 * a type, level, climate and style together. Rows are stored by index as OnLogicExportXml receives
 * them, and Destroy releases them before the base cleanup.
 */
namespace Civilization.GameLogic.Xml.Serializer
{
    public class DMapperKeySer : XmlSerializer
    {
        public const string FileName = @"ResIDMapperKey";
        [UnityEngine.SerializeField]
        private DResIdMapperKeyInfo[] mArrays;

        public DMapperKeySer()
        {
        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, Lanuch.XML.XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DResIdMapperKeyInfo[iMaxRows];
            }
            mArrays[iRow] = new DResIdMapperKeyInfo(table);
        }

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }
        /// <summary>
        /// Returns the first row whose four fields all equal the arguments. Slots left null are
        /// skipped, so a partly filled array is searched without error. The result is null when
        /// nothing is loaded or nothing matches.
        /// </summary>
        public DResIdMapperKeyInfo Get(int type, int level, int climate, int styleID)
        {
            if (mArrays == null)
            {
                return null;
            }

            DResIdMapperKeyInfo val = null;
            for (int i = 0; i < mArrays.Length; i++)
            {
                val = mArrays[i];
                if (val == null)
                {
                    continue;
                }

                if (val.Type == type)
                {
                    if (val.Level == level)
                    {
                        if (val.Climate == climate && val.StyleID == styleID)
                        {
                            return val;
                        }
                    }                    
                }             
            }

            return null;
        }
    }
}
