/*
 * One row of a go-to table that describes what a jump does. It holds a LocalTypeEnum location, a
 * target position, the panels to open and close, a message box and system text to show, and an
 * inner-building ID. The constructor parses the panel parameters once, and GetPanelParams hands
 * them out per panel.
 */
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using System.Collections.Generic;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DGoToInfo : DInfoBase
    {
        public DGoToInfo(XMLNode table)
        {
            // The cast from int to LocalTypeEnum does no range check, so any integer in the
            // attribute is kept as it is.
            Local = (Civilization.GameLogic.Tools.LocalTypeEnum)StringHelper.IntParse(table.GetValue("@Local"), 0);
            TargetPos = table.GetValue("@TargetPos");
            OpenPanel = ParseStringList(table.GetValue("@OpenPanel"));
            ShowMsgBox = table.GetValue("@ShowMsgBox");
            ShowSystemText = table.GetValue("@ShowSystemText");
            ClosePanel = ParseStringList(table.GetValue("@ClosePanel"));
            CDialogInnerBuildKVID = StringHelper.IntParse(table.GetValue("@CDialogInnerBuildKVID"), 0);
            ID = StringHelper.IntParse(table.GetValue("@ID"), 0);
            // One "type:value,type:value" list per opened panel, in the order of OpenPanel,
            // separated by ';'.
            List<string> panelParams = ParseStringList(table.GetValue("@PanelParams"), ';');
            // One inner list is added per ';' segment, so entry i lines up with OpenPanel[i] only
            // as far as both attributes are written in the same order.
            mPanelParams = new List<List<SS_ItemInfo>>();
            for (int i = 0; i < panelParams.Count; i++)
            {
                mPanelParams.Add(ParseListII<SS_ItemInfo>(panelParams[i], ','));
            }
        }

        public Civilization.GameLogic.Tools.LocalTypeEnum Local { get; private set; }
        public string TargetPos { get; private set; }
        public List<string> OpenPanel { get; private set; }
        public string ShowMsgBox { get; private set; }
        public string ShowSystemText { get; private set; }
        public List<string> ClosePanel { get; private set; }
        public int CDialogInnerBuildKVID { get; private set; }
        public int ID { get; private set; }

        private List<List<SS_ItemInfo>> mPanelParams;

        /// <summary>
        /// The parameters that the panel is opened with; null when the panel has none.
        /// </summary>
        public VarStore GetPanelParams(string panelName)
        {
            if (OpenPanel == null || mPanelParams == null)
            {
                return null;
            }
            // IndexOf takes the first matching panel name. Example: OpenPanel holds two panels and
            // PanelParams has one segment; the second panel has index 1, which is not below Count
            // 1, so it gets null.
            int index = OpenPanel.IndexOf(panelName);
            if (index < 0 || index >= mPanelParams.Count || mPanelParams[index].Count == 0)
            {
                return null;
            }
            // UITools.ParseParams turns the parsed type:value items into the VarStore that is
            // returned.
            return UITools.ParseParams(mPanelParams[index]);
        }
    }
}
