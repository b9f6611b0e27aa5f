using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DFormationChallengeConfSer : XmlSerializer
    {
        public string FileName
        {
            get
            {
                return GetXMLName("FormationChallengeConf");
            }
        }
    }
}
