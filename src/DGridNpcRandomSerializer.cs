/*
 * Declares an XmlSerializer subclass that adds no members of its own.
 */
using Civilization.GameLogic.Xml.Serializer;

public class DGridNpcRandomSerializer:XmlSerializer
{ 
}
