/*
 * Declares a per-row XML export hook and a callback that receives a serializer's name, instance
 * and VarStore.
 */
namespace Civilization.GameLogic.Xml.Serializer
{
    internal interface ISerializerExtends
    {
        void OnLogicExportXml(int iMaxRows, int iRow, Civilization.Lanuch.XML.XMLNode table);
    }

    public delegate void OnXmlSerializerLoaded(string strSerializerName, XmlSerializer serializer, Civilization.Core.Var.VarStore varStore);
}
