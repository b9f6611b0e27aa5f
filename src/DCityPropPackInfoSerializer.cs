using UnityEngine;
using Civilization.Lanuch.XML;

/// <summary>
/// 城池奖励掉落包基本信息
/// </summary>
public class DCityPropPackInfoSerializer : Civilization.GameLogic.Xml.Serializer.XmlSerializer
{  
}
