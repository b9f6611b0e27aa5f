using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    /// <summary>
    /// One formation: its texts and the stations ("Node" children of the row) that the heroes
    /// stand on.
    /// </summary>
    public class DFormationInfo : DInfoBase
    {
        /// <summary>
        /// One station of the formation: its name key, the soldier type shown there and where it
        /// is drawn.
        /// </summary>
        public class NodeInfo
        {
            public NodeInfo(XMLNode table)
            {
                Position = StringHelper.IntParse(table.GetValue("@Position"), 0);
                StationName = table.GetValue("@StationName");
                SoldierType = table.GetValue("@SoldierType");
                DisPosX = StringHelper.FloatParse(table.GetValue("@DisPosX"), 0);
                DisPosY = StringHelper.FloatParse(table.GetValue("@DisPosY"), 0);
            }

            public int Position { get; private set; }
            public string StationName { get; private set; }
            public string SoldierType { get; private set; }
            public float DisPosX { get; private set; }
            public float DisPosY { get; private set; }
        }

        public DFormationInfo(XMLNode table)
        {
            ID = StringHelper.IntParse(table.GetValue("@ID"), 0);
            Name = table.GetValue("@Name");
            TextureName = table.GetValue("@TextureName");
            Effect = table.GetValue("@Effect");
            Require = table.GetValue("@Require");
            Desc = table.GetValue("@Desc");
            Speed = StringHelper.IntParse(table.GetValue("@Speed"), 0);
            CanSwitchFormation = StringHelper.IntParse(table.GetValue("@CanSwitchFormation"), 0);

            XMLNodeList nodeList = table.GetNodeList("Node");
            if (nodeList != null)
            {
                Arrays = new NodeInfo[nodeList.Count];
                int index = 0;
                foreach (XMLNode node in nodeList)
                {
                    Arrays[index++] = new NodeInfo(node);
                }
            }
            else
            {
                Arrays = new NodeInfo[0];
            }
        }

        public int ID { get; private set; }
        public string Name { get; private set; }
        public string TextureName { get; private set; }
        public string Effect { get; private set; }
        public string Require { get; private set; }
        public string Desc { get; private set; }
        public int Speed { get; private set; }
        public int CanSwitchFormation { get; private set; }
        public NodeInfo[] Arrays { get; private set; }

        /// <summary>
        /// The place of this formation in the list that a panel shows; set by the panel.
        /// </summary>
        public int mCurIndex { get; set; }
    }
}
