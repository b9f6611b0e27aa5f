using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DEraRegionSer : XmlSerializer
    {
        public string FileName
        {
            get
            {
                return GetXMLName("EraRegion");
            }
        }
    }
}
