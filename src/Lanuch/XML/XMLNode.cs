using System.Collections;

namespace Civilization.Lanuch.XML
{
    /// <summary>
    /// One element of a parsed XML text. Its attributes are held under "@name", its text under
    /// "_text", its tag under "_name", and its child elements of each tag, in document order, as an
    /// XMLNodeList under the tag. A path such as "Object&gt;0&gt;Property&gt;2&gt;@ID" walks from
    /// node to list by tag and from list to node by position.
    /// </summary>
    public class XMLNode : Hashtable
    {
        public XMLNode GetNode(string path)
        {
            return GetObject(path) as XMLNode;
        }

        public XMLNodeList GetNodeList(string path)
        {
            return GetObject(path) as XMLNodeList;
        }

        /// <summary>
        /// The attribute or text at the end of path; null where the path leads to no text.
        /// </summary>
        public string GetValue(string path)
        {
            return GetObject(path) as string;
        }

        private object GetObject(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            object current = this;
            string[] bits = path.Split('>');
            for (int i = 0; i < bits.Length; i++)
            {
                string bit = bits[i].Trim();
                XMLNodeList list = current as XMLNodeList;
                if (list != null)
                {
                    int index;
                    if (!int.TryParse(bit, out index) || index < 0 || index >= list.Count)
                        return null;
                    current = list[index];
                    continue;
                }
                XMLNode node = current as XMLNode;
                if (node == null)
                    return null;
                current = node[bit];
            }
            return current;
        }
    }
}
