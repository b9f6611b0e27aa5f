/*
 * An immutable row for the collection scroll cells, holding a Title or Desc kind, the text, an
 * alignment that defaults to MiddleLeft, and a config ID that the icon cell uses.
 */
using UnityEngine;

namespace Civilization.GameLogic.UI
{
    public class CollectionsPropData
    {
        public enum Type
        {
            Title,
            Desc
        }

        public CollectionsPropData(string configId, Type t, string c, TextAnchor al = TextAnchor.MiddleLeft)
        {
            type = t;
            content = c;
            textAnchor = al;
            configID = configId;
        }
        public Type type { get; private set; }
        public TextAnchor textAnchor { get; private set; }
        public string content { get; private set; }
        public string configID { get; private set; }
    }
}
