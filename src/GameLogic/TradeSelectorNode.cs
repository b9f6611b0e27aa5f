/*
 * Fills a dialog selector with the look of the trade house found at the dialog's map position.
 * After the base decoration, the trade house is read by position and then again by its trade ID.
 * Its background and NPC image names are joined to ResourceDefine.BackgroundPath.
 */
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic
{
    public class TradeSelectorNode : CDialogActiveSelectorNode
    {
        public TradeSelectorNode(CDialogTree dialogTree, int dialogID) : base(dialogTree, dialogID)
        {

        }
        public override DCDialogInfo DecorateDialogInfo()
        {
            // Later steps change mDialogInfo in place, so the base result must be stored first; if
            // any lookup below fails, it is returned unchanged.
            mDialogInfo = base.DecorateDialogInfo();
            if (mDialogInfo != null && mDialogTree != null && mDialogTree.mDialogDataFromOuter != null)
            {
                Civilization.GameLogic.Service.SearborneTradeDataService tradeService = API.DataService.Get<Civilization.GameLogic.Service.SearborneTradeDataService>();
                DCDialogSer dSer = API.Serial.GetXmlSerializer<DCDialogSer>();
                DTradeHouseBaseDataSer xmlSer2 = API.Serial.GetXmlSerializer<DTradeHouseBaseDataSer>();
                if (xmlSer2 != null && dSer != null && tradeService != null)
                {
                    DTradeHouseBaseDataInfo tradeHouse = xmlSer2.GetByPos(mDialogTree.mDialogDataFromOuter.mPos.x, mDialogTree.mDialogDataFromOuter.mPos.y);
                    if (tradeHouse != null)
                    {
                        DTradeHouseBaseDataInfo instance = xmlSer2.GetByTradeID(tradeHouse.TradeID);
                        if (instance != null)
                        {
                            string cityName = API.Text.GetRegionString(Civilization.GameLogic.Scene.World.WorldMapManager.Instance.GetRegionCityName2(instance.PosX, instance.PosZ));
                            string bg = API.StringHelper.StringBuilder(ResourceDefine.BackgroundPath, instance.BG);
                            string npc = API.StringHelper.StringBuilder(ResourceDefine.BackgroundPath, instance.NPC);
                            string npcname = API.Text.GetUIString("UI_TradeHouse_NPC");

                            // Marked as changeable before its content, images and NPC name are
                            // overwritten below.
                            mDialogInfo.CanChangeData = true;
                            // Only dialogs with a special content type get their content lines
                            // replaced by the single text from GetSpecialContent; others keep the
                            // base content.
                            if (mDialogInfo.SpecialContent != DCDialogInfo.SpecialContentType.None)
                            {
                                string content = GetSpecialContent(mDialogInfo.SpecialContent);
                                mDialogInfo.Content.Clear();
                                mDialogInfo.Content.Add(content);
                            }
                            mDialogInfo.BG = bg;
                            mDialogInfo.NPCImg = npc;
                            // The NPC name comes from the UI string UI_TradeHouse_NPC and is the
                            // same for every trade house.
                            mDialogInfo.NPCName = npcname;
                        }
                    }
                }
            }
            return mDialogInfo;
        }

    }
}
