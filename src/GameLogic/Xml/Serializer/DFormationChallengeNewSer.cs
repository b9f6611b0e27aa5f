/*
 * Only names the FormationChallengeNew table through GetXMLName; it keeps no rows of its own.
 */
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DFormationChallengeNewSer : XmlSerializer
    {
        public string FileName
        {
            get
            {
                return GetXMLName("FormationChallengeNew");
            }
        }
    }
}
