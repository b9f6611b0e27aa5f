using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DFormationChallengeRewardSer : XmlSerializer
    {
        public string FileName
        {
            get
            {
                return GetXMLName("FormationChallengeReward");
            }
        }
    }
}
