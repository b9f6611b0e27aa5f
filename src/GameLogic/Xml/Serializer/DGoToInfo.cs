using System.Collections.Generic;
using System.Collections.Generic;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DGoToInfo : DInfoBase
    {
        public DGoToInfo(XMLNode table)
        {
            Local = table.GetValue("@Local");
            TargetPos = table.GetValue("@TargetPos");
            OpenPanel = ParseStringList(table.GetValue("@OpenPanel"));
            ShowMsgBox = table.GetValue("@ShowMsgBox");
            ShowSystemText = table.GetValue("@ShowSystemText");
            ClosePanel = ParseStringList(table.GetValue("@ClosePanel"));
            CDialogInnerBuildKVID = StringHelper.IntParse(table.GetValue("@CDialogInnerBuildKVID"), 0);
            ID = StringHelper.IntParse(table.GetValue("@ID"), 0);
        }

        public string Local { get; private set; }
        public string TargetPos { get; private set; }
        public List<string> OpenPanel { get; private set; }
        public string ShowMsgBox { get; private set; }
        public string ShowSystemText { get; private set; }
        public List<string> ClosePanel { get; private set; }
        public int CDialogInnerBuildKVID { get; private set; }
        public int ID { get; private set; }
    }
}
