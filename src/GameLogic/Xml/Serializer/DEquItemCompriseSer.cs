using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DEquItemCompriseSer : XmlSerializer
    {
        public string FileName
        {
            get
            {
                return GetXMLName("EquItemComprise");
            }
        }
    }
}
