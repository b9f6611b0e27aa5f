/*
 * Reads one guild treasure-finding row from an XML node. The row holds an ID and a name, a range
 * text, the guild order it needs, a description text, a condition type, a city count and a
 * new-land flag. Text columns are kept as read and numeric columns go through
 * StringHelper.IntParse; nothing is set after the constructor.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class GuildFindTreInfo : DInfoBase
    {
        public GuildFindTreInfo(XMLNode table)
        {
            ID = StringHelper.IntParse(table.GetValue("@ID"), 0);
            Name = table.GetValue("@Name");
            // RangeStr and DescStr stay as raw text and are not split or parsed.
            RangeStr = table.GetValue("@RangeStr");
            NeedGuildOrder = StringHelper.IntParse(table.GetValue("@NeedGuildOrder"), 0);
            DescStr = table.GetValue("@DescStr");
            ConditionType = StringHelper.IntParse(table.GetValue("@ConditionType"), 0);
            // SCiytCount is read from the attribute "@SCiytCount", so the column in the table has
            // to use that exact name.
            SCiytCount = StringHelper.IntParse(table.GetValue("@SCiytCount"), 0);
            // IsNewLandOpen is stored as an int flag, not as a bool.
            IsNewLandOpen = StringHelper.IntParse(table.GetValue("@IsNewLandOpen"), 0);
        }

        public int ID { get; private set; }
        public string Name { get; private set; }
        public string RangeStr { get; private set; }
        public int NeedGuildOrder { get; private set; }
        public string DescStr { get; private set; }
        public int ConditionType { get; private set; }
        public int SCiytCount { get; private set; }
        public int IsNewLandOpen { get; private set; }
    }
}
