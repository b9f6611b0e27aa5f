/*
 * Builds one assistant skill from an XML row: its ID, its job type, text fields, icon and a list
 * of suitable officers.
 */
using static Civilization.GameLogic.API;
using Civilization.GameLogic.Define;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.XML;
using System.Collections.Generic;
namespace Civilization.GameLogic.Xml.Serializer
{
    public class DAJSkillInfo : DInfoBase
    {
        public DAJSkillInfo(XMLNode table)
        {
            ID = table.GetValue("@ID");
            // The parsed integer is cast straight to AssistJobType.
            AssistJob = (HeroAssistDef.AssistJobType)API.Tools.IntParse(table.GetValue("@AssistJob"));
            Name = table.GetValue("@SkillName");
            Desc = table.GetValue("@SkillDesc");
            Icon = table.GetValue("@Icon");
            // SuitableOfficer is split on ';', not on the comma used by other list columns here.
            SuitableOfficer = ParseListII<II_ItemInfo>(table.GetValue("@SuitableOfficer"), ';');
        }

        public string ID { get; private set; }
        public HeroAssistDef.AssistJobType AssistJob { get; private set; }
        public string Name { get; private set; }
        public string Desc { get; private set; }
        public string Icon { get; private set; }
        public List<II_ItemInfo> SuitableOfficer { get; private set;}
    }
}
