using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DFormationChallengeRewardSer : XmlSerializer
    {
        [SerializeField]
        private DFormationChallengeRewardInfo[] mArrays;

        public string FileName
        {
            get
            {
                return GetXMLName("FormationChallengeReward");
            }
        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DFormationChallengeRewardInfo[iMaxRows];
            }
            mArrays[iRow] = new DFormationChallengeRewardInfo(table);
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

    }
}
