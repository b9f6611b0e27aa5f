using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DShowHeroCfgSer : XmlSerializer
    {
        public string FileName
        {
            get
            {
                return GetXMLName("ShowHeroCfg");
            }
        }
    }
}
