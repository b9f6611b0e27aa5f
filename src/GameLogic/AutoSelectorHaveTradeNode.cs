/*
 * Picks the next dialog node at a trade house based on the state of its trade task. It resolves
 * the trade house at the dialog's map position and writes its trade ID into the shared dialog data
 * for later nodes such as ActionTradeExchangeCondNode. It then reads the trade task record for
 * that ID. The "HaveTrade" and "NoTrade" special options are tested in the dictionary's
 * enumeration order, and the first whose state test passes becomes nextDialogNode, with the trade
 * ID also stored in mUIVarstore for the UI.
 */
using Civilization.GameLogic;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic
{
    public class AutoSelectorHaveTradeNode : CDialogConditionNode
    {
        public AutoSelectorHaveTradeNode(CDialogTree dialogTree, int dialogID) : base(dialogTree, dialogID)
        {

        }


        public override CDialogNodeState DoAction(int dialogID, ref CDialogNode nextDialogNode)
        {
            // Returns Failure in every case, both on missing input and after a branch is chosen,
            // so callers learn the choice only from nextDialogNode; it is cleared first so a stale
            // value never passes through.
            mState = CDialogNodeState.Failure;
            nextDialogNode = null;
            DTradeHouseBaseDataSer xmlSer2 = API.Serial.GetXmlSerializer<DTradeHouseBaseDataSer>();
            Civilization.GameLogic.Service.SearborneTradeDataService tradeService = API.DataService.Get<Civilization.GameLogic.Service.SearborneTradeDataService>();
            if (tradeService == null || xmlSer2 == null
                || mDialogTree == null || mDialogTree.mDialogDataFromOuter == null)
            {
                return mState;
            }
            DTradeHouseBaseDataInfo tInfo = xmlSer2.GetByPos(mDialogTree.mDialogDataFromOuter.mPos.x, mDialogTree.mDialogDataFromOuter.mPos.y);
            if (tInfo == null)
            {
                LogHelper.LogError("Cant obtain tradeInfo,   pos: "+mDialogTree.mDialogDataFromOuter.mPos.ToString());
                return CDialogNodeState.Failure;
            }

            if (mDialogTree != null && mDialogTree.mDialogDataFromOuter != null)
            {
                mDialogTree.mDialogDataFromOuter.mTradeID = tInfo.TradeID;
            }

            // data may be null when the trade house has no task record, and both branches below
            // handle that case.
            TradeHouseTaskData data = tradeService.tradeHouseTaskRecord.GetDataBySourceTradeUID(tInfo.TradeID);
            string cityName = API.Text.GetRegionString(Civilization.GameLogic.Scene.World.WorldMapManager.Instance.GetRegionCityName2(mDialogTree.mDialogDataFromOuter.mPos.x, mDialogTree.mDialogDataFromOuter.mPos.y));
            if (mDialogInfo != null)
            {
                foreach (var option in mDialogInfo.SpecialOptions)
                {
                    switch (option.Key)
                    {
                        case "HaveTrade":
                            // HaveTrade applies to states from OnGoingTradeTask to GetAllBoxTask
                            // inclusive. The node's content is replaced with
                            // UI_CDialog_TradeHouse_02, filled with the city name and the free
                            // tasks left; for example, MaxTaskFreeCount 5 and TaskUsedCount 2 give
                            // 3.
                            if (data != null && data.TaskState >= TradeHouseTaskData.eTradeTaskState.OnGoingTradeTask && data.TaskState <= TradeHouseTaskData.eTradeTaskState.GetAllBoxTask)
                            {
                                nextDialogNode = CDialogNodeFactory.CreateNode(mDialogTree, mDialogInfo.SpecialOptions["HaveTrade"]);
                                nextDialogNode.mDialogInfo.Content.Clear();
                                nextDialogNode.mDialogInfo.Content.Add(API.Text.GetStringPlus("UI_CDialog_TradeHouse_02", cityName, (data.MaxTaskFreeCount - data.TaskUsedCount).ToString()));
                                if (mDialogTree != null && mDialogTree.mDialogDataFromOuter != null)
                                {
                                    Civilization.Core.Var.VarStore varStore = Civilization.Core.Var.VarStore.CreateVarStore();
                                    varStore.AddInt(tInfo.TradeID);
                                    mDialogTree.mDialogDataFromOuter.mUIVarstore = varStore;
                                }
                            }
                            break;
                        case "NoTrade":
                            // NoTrade applies when there is no record, or the state is at most
                            // GetBoxTask, or it is above GetAllBoxTask; a state that passes
                            // neither test leaves nextDialogNode null.
                            if (data == null || data.TaskState <= TradeHouseTaskData.eTradeTaskState.GetBoxTask || data.TaskState > TradeHouseTaskData.eTradeTaskState.GetAllBoxTask)
                            {
                                nextDialogNode = CDialogNodeFactory.CreateNode(mDialogTree, mDialogInfo.SpecialOptions["NoTrade"]);
                                if (mDialogTree != null && mDialogTree.mDialogDataFromOuter != null)
                                {
                                    Civilization.Core.Var.VarStore varStore = Civilization.Core.Var.VarStore.CreateVarStore();
                                    varStore.AddInt(tInfo.TradeID);
                                    mDialogTree.mDialogDataFromOuter.mUIVarstore = varStore;
                                }
                            }
                            break;
                    }

                    // Stops at the first option that produced a node, so if a state passes both
                    // tests, the option enumerated first wins.
                    if (nextDialogNode != null)
                    {
                        break;
                    }
                }
            }
            return mState;

        }



    }
}
