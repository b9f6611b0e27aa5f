/*
 * Parse loads the text into an XmlDocument and AddChildren copies it recursively into XMLNode
 * dictionaries: each element becomes a node with reserved keys, and its child elements are grouped
 * by tag name into XMLNodeLists. Only elements, text and CDATA are copied; comments and other node
 * kinds are dropped.
 */
using System.Xml;

namespace Civilization.Lanuch.XML
{
    /// <summary>
    /// Reads an XML text into XMLNodes. The node returned stands above the document element, so a
    /// document &lt;Object&gt;...&lt;/Object&gt; is reached as "Object&gt;0". A text that is not
    /// well-formed XML throws XmlException.
    /// </summary>
    public class XMLParser
    {
        public XMLNode Parse(string content)
        {
            XmlDocument doc = new XmlDocument();
            // TrimStart removes leading U+FEFF byte order marks so a text read with one still
            // parses; content must not be null, since TrimStart on null throws
            // NullReferenceException.
            doc.LoadXml(content.TrimStart('\uFEFF'));
            // The root gets no _name; it only holds the document element under its tag name.
            XMLNode root = new XMLNode();
            AddChildren(root, doc);
            return root;
        }

        private static void AddChildren(XMLNode target, XmlNode source)
        {
            string text = null;
            foreach (XmlNode child in source.ChildNodes)
            {
                switch (child.NodeType)
                {
                    case XmlNodeType.Element:
                        XMLNode node = new XMLNode();
                        // _name holds the tag and @name each attribute; the @ prefix keeps
                        // attributes apart from child tag keys, e.g. <Unit id="3"> gives _name
                        // Unit and @id 3.
                        node["_name"] = child.Name;
                        foreach (XmlAttribute attribute in child.Attributes)
                        {
                            node["@" + attribute.Name] = attribute.Value;
                        }
                        AddChildren(node, child);
                        // Same-named siblings share one XMLNodeList in document order; e.g. two
                        // <Item> children give target["Item"] a list of two nodes, the first at
                        // index 0.
                        XMLNodeList list = target[child.Name] as XMLNodeList;
                        if (list == null)
                        {
                            list = new XMLNodeList();
                            target[child.Name] = list;
                        }
                        list.Add(node);
                        break;
                    case XmlNodeType.Text:
                    case XmlNodeType.CDATA:
                        // Pieces are concatenated, so mixed content a<b/>c gives _text "ac"; text
                        // starts null, and null plus a string is that string.
                        text += child.Value;
                        break;
                }
            }
            // Empty or absent text adds no _text key, so an element holding only children has
            // none.
            if (!string.IsNullOrEmpty(text))
            {
                target["_text"] = text;
            }
        }
    }
}
