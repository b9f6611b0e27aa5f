using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DServerKindSer : XmlSerializer
    {
        public string FileName
        {
            get
            {
                return GetXMLName("ServerKind");
            }
        }
    }
}
