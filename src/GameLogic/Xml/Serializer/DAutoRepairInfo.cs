/*
 * Holds one auto-repair message row. ID and WorldType are parsed as ints, while Name, Content and
 * SureBtnContent stay raw text. The first three use backing fields and the last two use
 * private-set auto-properties, all assigned only in the constructor.
 */
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DAutoRepairInfo : DInfoBase
    {
        private int mID;
        private string mName;
        private string mContent;

        public DAutoRepairInfo(XMLNode table)
        {
            mID = API.StringHelper.IntParse(table.GetValue("@ID"));
            mName = table.GetValue("@Name");
            mContent = table.GetValue("@Content");
            SureBtnContent = table.GetValue("@SureBtnContent");
            WorldType = API.StringHelper.IntParse(table.GetValue("@WorldType"));
        }

        public int ID
        {
            get { return mID; }
        }

        public string Name
        {
            get { return mName; }
        }

        public string Content
        {
            get { return mContent; }
        }

        public string SureBtnContent { get; private set; }

        public int WorldType { get; private set; }
    }
}
