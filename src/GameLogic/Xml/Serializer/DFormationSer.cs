using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DFormationSer : XmlSerializer
    {
        public string FileName
        {
            get
            {
                return GetXMLName("Formation");
            }
        }
    }
}
