using UnityEngine;
using Civilization.Lanuch.XML;

// 城池npc随机出现表
public class DCityNpcRandomSerializer : Civilization.GameLogic.Xml.Serializer.XmlSerializer
{
}
