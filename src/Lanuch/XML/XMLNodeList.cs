using System.Collections;

namespace Civilization.Lanuch.XML
{
    /// <summary>
    /// The child elements of one tag under an XMLNode, in document order.
    /// </summary>
    public class XMLNodeList : ArrayList
    {
    }
}
